/*
 * Draws one batch of textured quads as a single mesh in immediate mode. AddFace appends to
 * CPU-side vertex, UV, color and index lists, and property setters only raise dirty flags.
 * ApplyMeshChanges, run at the start of each Draw, uploads what is dirty: geometry to the mesh,
 * texture, color and blend mode to the material, and location, rotation and scale to the draw
 * matrix. Draw then submits the mesh with that matrix on Repaint events, and Clear empties the
 * buffers so the layer can be refilled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fortress
{
    public class WheelRenderLayer
    {
        public enum ColorBlendMode
        {
            Mul = 0,
            Add = 1,
        }
        private Texture2D texture;
        private Material material;
        private Mesh mesh;

        private ColorBlendMode colorBlendMode;

        private Matrix4x4 parentMatrix = Matrix4x4.identity;
        private Color mulColor = Color.white;
        private Vector2 location = Vector2.zero;
        private float scale = 1f;
        private Quaternion rotation = Quaternion.identity;

        /// <summary>
        /// Parallel buffers: the vertex, UV and color lists grow by four per quad and the index
        /// list by six, and they reach the mesh only when needUpdateMesh is set.
        /// </summary>
        private List<Vector3> bufferVertices = new List<Vector3>();
        private List<Vector2> bufferUvs = new List<Vector2>();
        private List<Color> bufferColors = new List<Color>();
        private List<int> bufferIndices = new List<int>();        

        private bool needUpdateMesh;
        private bool needUpdateTexture;
        private bool needUpdateMatrix;
        /// <summary>
        /// Starts true so the first apply pushes white and Mul (0) to the new material even if
        /// neither property was set.
        /// </summary>
        private bool needUpdateColor = true;

        private bool enabled = true;

        /// <summary>
        /// Draw matrix, rebuilt from location, rotation and scale whenever needUpdateMatrix is set.
        /// </summary>
        private Matrix4x4 _mat = Matrix4x4.identity;
        public WheelRenderLayer()
        {

            mesh = new Mesh();

            // Each layer gets its own material, so texture, color and blend mode are per layer;
            // Shader.Find returns null when the shader is not in the build.
            var shader = Shader.Find("UIDraw/DrawMultiUI");

            material = new Material(shader);

            needUpdateMatrix = true;

        }

        /// <summary>
        /// Offsets the current location, so repeated calls add up.
        /// </summary>
        public void Translate(float x, float y)
        {
            this.location += new Vector2(x, y);
            needUpdateMatrix = true;
        }

        public ColorBlendMode BlendMode
        {
            get { return colorBlendMode; }
            set 
            { 
                colorBlendMode = value;
                needUpdateColor = true;
            }
        }

        public Vector2 Location
        {
            get { return location; }
            set
            {
                location = value;
                needUpdateMatrix = true;
            }
        }

        public float Scale
        {
            get { return scale; }
            set
            {
                scale = value;
                needUpdateMatrix = true;
            }
        }

        public Quaternion Rotation
        {
            get { return rotation; }
            set
            {
                rotation = value;
                needUpdateMatrix = true;
            }
        }

        public float RotationAngle
        {
            set 
            {
                // Takes radians: the value is converted to degrees and negated about Vector3.back,
                // so π/2 becomes AngleAxis(-90, back).
                Rotation = Quaternion.AngleAxis(-value*180f/Mathf.PI, Vector3.back);
            }
        }

        public Matrix4x4 ParentMatrix
        {
            set
            {
                parentMatrix = value;
                needUpdateMatrix = true;
            }
        }

        /// <summary>
        /// Not a dirty flag; hiding a layer only makes Draw return early.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
            }
        }       

        public Texture2D SourceImage
        {
            get { return texture; }
            set
            {
                // Assigning the same texture again does not mark the material dirty.
                if (texture == value)
                {
                    return;
                }
                texture = value;
                needUpdateTexture = true;
            }
        }

        public Mesh Mesh
        {
            get { return mesh; }
        }

        public Color MulColor
        {
            get { return mulColor; }
            set
            {
                mulColor = value;
                needUpdateColor = true;
            }
        }

        /// <summary>
        /// 绘制layer到屏幕上
        /// </summary>
        public void Draw()
        {
            // A disabled layer also skips ApplyMeshChanges, so pending changes are uploaded once
            // it is enabled and drawn again.
            if (!enabled)
                return;

            ApplyMeshChanges();

            // Event.current is set only while Unity runs OnGUI, so Draw must be called from there;
            // non-Repaint passes apply changes but draw nothing.
            if (Event.current.type == EventType.Repaint)
            {
                // SetPass binds the material before DrawMeshNow; if it returns false nothing is
                // drawn this pass.
                if (material.SetPass(0))
                {
                    Graphics.DrawMeshNow(mesh, this._mat);
                }
            }
        }


        /// <summary>
        /// 清空layer里所有的面
        /// </summary>
        public void Clear()
        {
            // An empty layer returns without touching the mesh or the dirty flags.
            if (bufferIndices.Count == 0)
                return;
            needUpdateMesh = true;
            // mesh.Clear drops the old triangles first, so later vertex uploads cannot conflict
            // with indices into vertices that are gone.
            mesh.Clear();
            bufferVertices.Clear();
            bufferUvs.Clear();
            bufferColors.Clear();
            bufferIndices.Clear();

        }

        /// <summary>
        /// 应用改变，需要显示的new夹子，颜色，位置转换
        /// </summary>
        public void ApplyMeshChanges()
        {
            if (needUpdateMesh)
            {
                needUpdateMesh = false;
                // Vertices are set before SetIndices so the new indices refer to vertices that
                // exist; each list is copied to a fresh array every time.
                mesh.vertices = bufferVertices.ToArray();
                mesh.uv = bufferUvs.ToArray();
                mesh.colors = bufferColors.ToArray();
                mesh.SetIndices(bufferIndices.ToArray(), MeshTopology.Triangles, 0);
            }
            if (needUpdateTexture)
            {
                needUpdateTexture = false;
                material.SetTexture("_MainTex", texture);
            }
            if (needUpdateMatrix)
            {
                needUpdateMatrix = false;
                // Scale applies to x and y only; rotation and scale act about the layer's local
                // origin before the move to location.
                Matrix4x4 matrix = Matrix4x4.TRS(new Vector3(location.x, location.y, 0), rotation, new Vector3(scale, scale, 1));
                this._mat = matrix ;
            }
            if (needUpdateColor)
            {
                needUpdateColor = false;
                material.SetColor("_Color", mulColor);
                // Passed as an int (Mul 0, Add 1) so the shader can choose its blend math.
                material.SetInt("_ColorBlendMode", (int)colorBlendMode);
            }

        }
        /// <summary>
        /// 添加一个面
        /// </summary>
        public void AddFace(WheelRenderFace face)
        {
            // All four corners share the face color, and the quad is added unrotated.
            Vector3[] rect = ConvertRenderAreaToVertexArray(face.rect);
            Vector2[] uvs = ConvertUVAreaToUVArray(face.uv, face.uvMirrorDirection);
            var fc = face.color;
            var colors = new Color[] { fc, fc, fc, fc };
            AddArray(rect, uvs, colors);
        }

        /// <summary>
        /// 根据transform旋转转换Face再添加
        /// </summary>
        /// <param name="face">Face</param>
        /// <param name="rotation">Rotation</param>
        public void AddFace(WheelRenderFace face, Quaternion rotation)
        {
            Vector3[] rect = ConvertRenderAreaToVertexArray(face.rect);
            Vector2[] uvs = ConvertUVAreaToUVArray(face.uv, face.uvMirrorDirection);

            // Center is the rect midpoint, (xMin + xMax) / 2 and (yMax + yMin) / 2, e.g. (5, 10)
            // for a 10 by 20 rect at the origin; each corner is rotated about it, so the quad
            // turns in place.
            Vector3 center = new Vector3((rect[0].x + rect[1].x) * 0.5f, (rect[0].y + rect[2].y) * 0.5f, 0);
		    for (int i = 0; i != rect.Length; i++)
		    {
			    Vector3 originalPos = (rect[i] - center);		
			    Vector3 rotatedPos = rotation * originalPos;
			    rect[i] = center + rotatedPos;		
		    }

            var fc = face.color;
            var colors = new Color[] { fc, fc, fc, fc };
            AddArray(rect, uvs, colors);
        }

        /// <summary>
        /// Corner order is (xMin, yMax), (xMax, yMax), (xMin, yMin), (xMax, yMin); the UV arrays
        /// and AddArray's index pattern depend on this order.
        /// </summary>
        private static Vector3[] ConvertRenderAreaToVertexArray(Rect rect)
        {
            return new Vector3[]
            {
                new Vector3(rect.xMin, rect.yMax, 0),
                new Vector3(rect.xMax, rect.yMax, 0),
                new Vector3(rect.xMin, rect.yMin, 0),
                new Vector3(rect.xMax, rect.yMin, 0),
            };
        }

        private static Vector2[] ConvertUVAreaToUVArray(Rect uv, WheelRenderFace.UVMirrorDirection mirrorDirection)
        {
            switch (mirrorDirection)
            {
                case WheelRenderFace.UVMirrorDirection.None:
                    // Vertex 0 lies at yMax but gets uv.yMin, so v runs opposite to the rect's y
                    // axis.
                    return new Vector2[] 
                    {                             
                        new Vector2(uv.xMin,uv.yMin),
                        new Vector2(uv.xMax,uv.yMin),
                        new Vector2(uv.xMin,uv.yMax),
                        new Vector2(uv.xMax,uv.yMax),
                    };
                // Swaps xMin and xMax to flip the image left to right.
                case WheelRenderFace.UVMirrorDirection.Horizontal:
                    return new Vector2[] 
                    {                              
                        new Vector2(uv.xMax,uv.yMin),
                        new Vector2(uv.xMin,uv.yMin),
                        new Vector2(uv.xMax,uv.yMax),
                        new Vector2(uv.xMin,uv.yMax),
                    };
                // Swaps yMin and yMax, so yMax vertices get uv.yMax.
                case WheelRenderFace.UVMirrorDirection.Vertical:
                    return new Vector2[] 
                    {                              
                        new Vector2(uv.xMin,uv.yMax),
                        new Vector2(uv.xMax,uv.yMax),
                        new Vector2(uv.xMin,uv.yMin),
                        new Vector2(uv.xMax,uv.yMin),
                    };                
            }
            // Reached only for a value outside the three members.
            return null;
        }

        private void AddArray(Vector3[] rect, Vector2[] uvs, Color[] colors)
        {
            // Indices are based on the vertex count before this quad is added. Triangles (0,2,1)
            // and (2,3,1) split the quad along its top-right to bottom-left diagonal; for a second
            // quad count is 4, giving 4,6,5,6,7,5.
            int count = bufferVertices.Count;
            bufferIndices.Add(count);
            bufferIndices.Add(count + 2);
            bufferIndices.Add(count + 1);
            bufferIndices.Add(count + 2);
            bufferIndices.Add(count + 3);
            bufferIndices.Add(count + 1);
            foreach (var pos in rect)
            {
                bufferVertices.Add(pos);
            }
            foreach (var uv in uvs)
            {
                bufferUvs.Add(uv);
            }
            if (colors != null)
            {
                foreach (var col in colors)
                {
                    bufferColors.Add(col);
                }
            }
            else
            {
                // Without colors, one white entry is added per UV so the color list stays as long
                // as the vertex list.
                for (int i = 0; i != uvs.Length; i++)
                {
                    bufferColors.Add(Color.white);
                }
            }
            needUpdateMesh = true;
        }

        private void AddTri(Vector3[] pos, Vector2[] uvs, Color[] colors)
        {
            // Indices are consecutive, so pos is read as a plain triangle list whose length should
            // be a multiple of three.
            int count = bufferVertices.Count;
            for (int i = 0; i != pos.Length; i++)
            {
                bufferIndices.Add(i + count);
            }
            foreach (var p in pos)
            {
                bufferVertices.Add(p);
            }
            foreach (var uv in uvs)
            {
                bufferUvs.Add(uv);
            }
            if (colors != null)
            {
                foreach (var col in colors)
                {
                    bufferColors.Add(col);
                }
            }
            else
            {
                for (int i = 0; i != pos.Length; i++)
                {
                    bufferColors.Add(Color.white);
                }
            }

            needUpdateMesh = true;
        }
    }
}
