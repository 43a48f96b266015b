/*
 * Builds and drives a march-route line on the map. InitMarchLine samples a Bezier curve into a
 * two-row strip mesh and a flat shadow strip, puts both under one new parent object, and picks the
 * line material and texture from the march type. Callers then move the pair through that parent.
 * They also feed route data (start, target, speed, tile size) so CalcDistance can turn a time
 * value into distance travelled, and they set the move state. Update shows or hides both strips by
 * that state and pushes the distance, plus a fade-out alpha near the end of a return, into the
 * line material. ChangeDir switches the line once to the return look, flipping UVs and swapping
 * start and target.
 */
using UnityEngine;
using fortress;

public class MapMoveLineCurve : MonoBehaviour
{
    /// <summary>
    /// Replaced by a new curve on every InitMarchLine, so a value set in the Inspector is not kept.
    /// </summary>
    public Bezier m_Bezier;
    /// <summary>
    /// CreateMesh and ChangeDir write a loaded texture into mainTexture of these material objects
    /// themselves before assigning them to the renderer.
    /// </summary>
    public Material m_attackLineMat;
    /// <summary>
    /// If left unset, CreateMesh creates a Diffuse material for the shadow.
    /// </summary>
    public Material m_shadowMat;
    public Material m_returnLineMat;
    public Material m_transLineMat;
    public Material m_reinforceLineMat;

    //线段材料
    private Material m_lineMat;
    //定义每一个顶点pos数组  
    Vector3[] m_lineVert;
    //定义UV坐标数组  
    Vector2[] m_lineUv;
    //顶点连接方式数组  
    int[] m_lineTri;

    //影子顶点
    Vector3[] m_shadowVert;
    Vector2[] m_shadowUv;
    int[] m_shadowTri;

    //线段的宽高  
    private Vector2 m_size;
    //Mesh的宽高  
    private Vector2 m_meshSize;
    //整个Mesh片数 
    private Vector2 m_segment;

    //贝塞尔曲线分段数  
    private int m_beierSize;
    //每一段的长度  
    private float m_LineSize;

	//初始化位置
    private Vector3 m_pos;
    private Vector3 m_endPos;

    /// <summary>
    /// Line and shadow are created as new root objects by InitObj and reparented under m_parentObj
    /// in CreateMesh, so they are not children of this component's object; OnDestroy removes them
    /// explicitly.
    /// </summary>
    private GameObject m_marchLine;
    private GameObject m_marchLineShadow;
    /// <summary>
    /// Moved and rotated by SetLinePos and RotateLine so that line and shadow move as one.
    /// </summary>
    private GameObject m_parentObj;

    /// <summary>
    /// Set by CalcDistance and sent by Update to the line material as _Distance.
    /// </summary>
    private float m_distance;

    /// <summary>
    /// Set true in Start and cleared by ChangeDir, so the switch to the return look happens at most
    /// once.
    /// </summary>
    private bool m_bChangeDir;
    /// <summary>
    /// Selects line material and texture in CreateMesh.
    /// </summary>
    private int m_marchType;

    private Vector3 m_localTransform;
    private Vector2 m_StartPos;
    private Vector2 m_ToCoor;     //目标位置
    private float m_Speed;        //行军速度
    private float m_TileWorldWidth; //每个格子的世界宽度
    private float m_TileWorldHeight; //每个格子的世界高度

    private Constant.MoveState m_State;

    private bool m_bActive;

    /// <summary>
    /// Fade value sent as _AlphaParam; reset to 1 by Start and InitMarchLine.
    /// </summary>
    private float m_curAlpha;

	/// <summary>
	/// Last visibility applied by EnableRender; it starts false, so the first EnableRender(true)
	/// takes effect.
	/// </summary>
	private bool m_enableRender;
    
    private void Awake()
    {
    }

    //初始化
    void Start()
    {
        m_bChangeDir = true;
        m_distance = 0.0f;
        m_curAlpha = 1.0f;

		// Shows both strips if they already exist; if they don't, only the cached flag changes.
		EnableRender(true);
    }

    public void SetMoveState(Constant.MoveState state)
    {
        m_State = state;
        // Only Returning writes to the material here, and it needs m_marchLine, so InitMarchLine
        // must run first.
        if(m_State == Constant.MoveState.Returning)
        {
            m_marchLine.renderer.material.SetFloat("_Returning", 1.0f);
        }
    }

    public void InitMarchLine(Vector3 fromPos,Vector3 toPos,Vector3 pos1,Vector3 pos2,float beierSize,int marchID,int marchType)
    {
        // A new root parent is made on every call; CreateMesh later places line and shadow under
        // it at local (0,0,1).
        m_parentObj = new GameObject();
		m_Bezier = new Bezier(fromPos, pos1, pos2, toPos);
        // Truncated to an int; each segment is m_LineSize (1) unit long in local x, so the strip
        // spans m_beierSize units.
        m_beierSize = Mathf.FloorToInt(beierSize);
        m_LineSize = 1.0f;

        m_curAlpha = 1.0f;

        m_marchType = marchType;
		// Must precede the builders, because CreateMesh adds components to the objects InitObj
		// creates.
		InitObj(fromPos,marchID);

        // All three arrays are read by CreateMesh. CreateVertives uses m_pos, which CreateMesh
        // only sets to (0,0,1) at its end, so the first call builds from the zero default.
        CreateVertives();
        CreateUV();
        CreateIndex();
        CreateMesh();
    }

    private void InitObj(Vector3 localPos,int marchID)
    {

        // Re-initialising removes the previous pair so each call leaves one line and one shadow;
        // Unity's Destroy takes effect at the end of the frame.
        if (m_marchLine != null)
        {
            Destroy(m_marchLine);
            m_marchLine = null;
        }

        if (m_marchLineShadow != null)
        {
            Destroy(m_marchLineShadow);
            m_marchLineShadow = null;
        }

        m_marchLine = new GameObject();
        m_marchLine.name = "marchLine" + marchID;
        m_marchLineShadow = new GameObject();
        m_marchLineShadow.name = "marchLineShadow" + marchID;

        if (m_marchLine)
        {
            m_marchLine.transform.position = new Vector3(0, 0, 0);
        }
        if (m_marchLineShadow)
        {
            m_marchLineShadow.transform.position = new Vector3(0, 0, 0);
        }

        // Lets Update run; DeActiveObj(false) clears it.
        m_bActive = true;
    }

    public void RotateLine(Vector3 degree)
    {
        // Rotates the shared parent, turning line and shadow together.
        m_parentObj.transform.Rotate(degree);
    }

    public void SetLinePos(Vector3 pos)
    {
        // Translate moves relative to the parent's current position and, by default, in its local
        // space.
        m_parentObj.transform.Translate(pos);
    }

    public void ChangeDir(Vector3 pos)
    {
        if (m_bChangeDir)
        {
            if (m_marchLine)
            {
                // The return texture is written onto m_returnLineMat itself before that material
                // is assigned.
                m_lineMat = m_returnLineMat;
                string path = "line_return";
			    m_lineMat.mainTexture = (Texture)TextureMgrCS.instance().LoadLocalTexture(path, TextureType.ICON_ELSE);
                m_marchLine.renderer.material = m_lineMat;

                if (m_marchLine)
                {
                    m_marchLine.renderer.material.SetFloat("_Returning", 1.0f);
                    // _WholeDistance is sent again because the renderer now has a different
                    // material from the one CreateMesh configured.
                    m_marchLine.renderer.material.SetFloat("_WholeDistance", m_beierSize);
                }
            }

            // Negates every UV of both meshes; see RevertUV.
            RevertUV();

            // After the swap, CalcDistance measures from the former target.
            Vector2 tmpCoor = m_ToCoor;
            m_ToCoor = m_StartPos;
            m_StartPos = tmpCoor;
           

            m_bChangeDir = false;
        }    
    }

    public void DeActiveObj(bool bActive)
    {
		EnableRender(bActive);

        // A false value also stops Update, so the line stays hidden whatever the state.
        m_bActive = bActive;
    }

	public void EnableRender(bool bRender)
	{
		// Skips unchanged values so Update can call this every frame. The flag is stored even when
		// neither object exists, so a call made before InitMarchLine is not replayed onto objects
		// created later.
		if(m_enableRender != bRender)
		{
			if(m_marchLine)
			{
				// Both the renderer and the whole object are toggled.
				m_marchLine.renderer.enabled = bRender;
				m_marchLine.SetActive(bRender);
			}
			if(m_marchLineShadow)
			{
				m_marchLineShadow.renderer.enabled = bRender;
				m_marchLineShadow.SetActive(bRender);
			}

			m_enableRender = bRender;
		}
	}

    public void Update()
    {
        if (!m_bActive)
            return;

		// Moving, Returning and Surveying show the strips; Fighting, Defending and every other
		// state hide them.
		switch(m_State)
		{
		case Constant.MoveState.Moving:
			EnableRender(true);
			break;
		case Constant.MoveState.Fighting:
		case Constant.MoveState.Defending:
			EnableRender(false);
			break;
		case Constant.MoveState.Returning:
			EnableRender(true);
			break;
		case Constant.MoveState.Surveying:
			EnableRender(true);
			break;
		default:
			EnableRender(false);
			break;
		}

        if (m_marchLine)
        {
            if ((m_State == Constant.MoveState.Returning)
                    || (m_State == Constant.MoveState.Moving))
            {
                // Only moving and returning lines update _Distance; Surveying shows the line with
                // its last value.
                m_marchLine.renderer.material.SetFloat("_Distance", m_distance);
                // Once a return is within 0.7, alpha drops 0.01 per frame, from 1 to 0 in 100
                // frames; it is sent before it is lowered, so the first frame still sends 1. The
                // rate is per frame, not per second.
                if ((m_distance <= 0.7f) && (m_State == Constant.MoveState.Returning))
                {
                    m_marchLine.renderer.material.SetFloat("_AlphaParam", m_curAlpha);
                    m_curAlpha -= 0.01f;
                    if (m_curAlpha <= 0.0f)
                    {
                        m_curAlpha = 0.0f;
                    }
                }
            }
        }
    }

    public void SetStartPos(float xPos, float yPos)
    {
        m_StartPos.x = xPos;
        m_StartPos.y = yPos;
    }

    public void SetToCoor(int x, int y)
    {
        // Integer grid coordinates are stored as floats.
        m_ToCoor.x = x;
        m_ToCoor.y = y;
    }

    public void SetSpeed(int iSpeed)
    {
        // Used as a divisor in CalcDistance, so it must be non-zero before that runs.
        m_Speed = iSpeed;
    }

    public void setTileWH(float width, float height)
    {
        m_TileWorldWidth = width;
        m_TileWorldHeight = height;
    }

    public void CalcDistance(float moveTime)
    {
        // A negative time leaves m_distance unchanged.
        if (moveTime >= 0)
        {
            
            // dif is the step per time unit, treating m_Speed as total travel time. moveTime
            // counts back from the target: 0 places the march at m_ToCoor, and m_Speed places it
            // at m_StartPos.
            Vector2 dif = new Vector2((m_ToCoor.x - m_StartPos.x) / m_Speed, (m_ToCoor.y - m_StartPos.y) / m_Speed);

            float x = m_ToCoor.x - moveTime * dif.x;
            float y = m_ToCoor.y - moveTime * dif.y;

            // Grid offsets from the start are scaled to world units. Example: start (0,0), target
            // (3,4), speed 10, moveTime 5, tiles 1×1 give dif (0.3,0.4), position (1.5,2) and
            // distance 2.5.
            m_distance = Mathf.Sqrt(Mathf.Pow(m_TileWorldHeight * (y - m_StartPos.y), 2) + Mathf.Pow(m_TileWorldWidth * (x - m_StartPos.x), 2));
            if (m_State == Constant.MoveState.Returning)
            {
                // A return is measured back from m_beierSize, the full strip length.
                m_distance = m_beierSize - m_distance;
            }
        }
    }

	public void OnDestroy()
	{
		// The created objects are not children of this component's object, so they would outlive
		// it without these calls.
		if (m_marchLine != null) {
						Destroy (m_marchLine);
						m_marchLine = null;
				}
		
		if (m_marchLineShadow != null) {
						Destroy (m_marchLineShadow);
						m_marchLineShadow = null;
				}

		if (m_parentObj != null) {
						Destroy (m_parentObj);
						m_parentObj = null;
				}
	}

    //函数作用为：网格初始化
    void CreateMesh()
    {
        // InitObj always supplies new objects, so the components are never added twice to one
        // object.
        Mesh mesh = m_marchLine.AddComponent<MeshFilter>().mesh;
        m_marchLine.AddComponent<MeshRenderer>();

        string path = string.Empty;

        // Types 4, 13, 14 and any unlisted type use the attack material; 1 and 5 use
        // m_transLineMat; 2 and 15 use m_reinforceLineMat.
        switch (m_marchType)
        {
            case 4:
            case 13:
            case 14:
                m_lineMat = m_attackLineMat;
                path = "line_attack";
                break;
            case 1:
            case 5:
                m_lineMat = m_transLineMat;
                path = "line_trans";
                break;
            case 2:
            case 15:
                m_lineMat = m_reinforceLineMat;
                path = "line_renfo";
                break;
            default:
                m_lineMat = m_attackLineMat;
                path = "line_attack";
                break;
        }

		m_lineMat.mainTexture = (Texture)TextureMgrCS.instance().LoadLocalTexture(path, TextureType.ICON_ELSE);

        m_marchLine.renderer.material = m_lineMat;

        // Covers a state set before init; SetMoveState handles later changes.
        if (m_State == Constant.MoveState.Returning)
        {
            m_marchLine.renderer.material.SetFloat("_Returning", 1.0f);
        }

        // Equals the strip length in local x, since each segment is one unit.
        m_marchLine.renderer.material.SetFloat("_WholeDistance", m_beierSize);

        mesh.Clear();
        mesh.vertices = m_lineVert;
        mesh.uv = m_lineUv;
        mesh.triangles = m_lineTri;

        // 法线和包围盒不计算会导致光照渲染出问题， 详见http://forum.unity3d.com/threads/75631-What-are-consequences-of-not-recalculating-normals-and-bounds-for-meshes/page2
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();


        Mesh shadowMesh = m_marchLineShadow.AddComponent<MeshFilter>().mesh;
        m_marchLineShadow.AddComponent<MeshRenderer>();
        if (m_shadowMat == null)
        {
            Debug.LogWarning("No material,Create diffuse!!");
            m_shadowMat = new Material(Shader.Find("Diffuse"));
        }
        m_marchLineShadow.renderer.material = m_shadowMat;

        path = "line_shandow";
        m_shadowMat.mainTexture = (Texture)TextureMgrCS.instance().LoadLocalTexture(path, TextureType.ICON_ELSE);
        
        shadowMesh.Clear();
        shadowMesh.vertices = m_shadowVert;
        // The shadow takes m_lineUv here; m_shadowUv holds the same values and reaches the shadow
        // only through RevertUV.
        shadowMesh.uv = m_lineUv;
        shadowMesh.triangles = m_shadowTri;

        // 法线和包围盒不计算会导致光照渲染出问题， 详见http://forum.unity3d.com/threads/75631-What-are-consequences-of-not-recalculating-normals-and-bounds-for-meshes/page2
        shadowMesh.RecalculateNormals();
        shadowMesh.RecalculateBounds();

        // Parenting both lets RotateLine and SetLinePos move them together.
        m_marchLine.transform.parent = m_parentObj.transform;
        m_marchLineShadow.transform.parent = m_parentObj.transform;

        m_pos = new Vector3(0.0f,0.0f, 1.0f);
        m_marchLine.transform.localPosition = m_pos;
        m_marchLineShadow.transform.localPosition = m_pos;
    }

    //生成顶点
    void CreateVertives()
    {
        // Row-major layout: row 0 holds indices 0..n and row 1 holds n+1..2n+1. CreateIndex relies
        // on this order; n = 10 gives 22 vertices.
        int vertivesSize = Mathf.FloorToInt((m_beierSize + 1) * 2);
        int curSize = 0;

        m_lineVert = new Vector3[vertivesSize];
        for (int j = 0; j < 2; j++)
        {
            for (int k = 0; k < (m_beierSize + 1); k++)
            {
                // x steps evenly by m_LineSize, and only y is taken from the curve sampled at k/n.
                // z puts row 0 at m_pos.z − 2 and row 1 at m_pos.z.
                float xPos = m_pos.x + k * m_LineSize;
                Vector3 tmpPos = m_Bezier.GetMidPoint(k * 1.0f / m_beierSize);
                float yPos = tmpPos.y;
                float zPos = m_pos.z + 2 * (j - 1);
                m_lineVert[curSize] = new Vector3(xPos,
                            yPos, zPos);
                curSize += 1;
            }
        }

        curSize = 0;
        m_shadowVert = new Vector3[vertivesSize];
        for (int j = 0; j < 2; j++)
        {
            for (int k = 0; k < (m_beierSize + 1); k++)
            {
                float xPos = m_pos.x + k * m_LineSize;
                // The shadow is flat at y 0.2 with the same x and z as the line.
                float yPos = 0.2f;
                float zPos = m_pos.z + 2 * (j - 1);
                m_shadowVert[curSize] = new Vector3(xPos,
                            yPos, zPos);
                curSize += 1;
            }
        }
    }

    //生成UV数组  函数作用：用于填充Mesh片  
    void CreateUV()
    {
        int uvSize = Mathf.FloorToInt((m_beierSize + 1) * 2);
        m_lineUv = new Vector2[uvSize];
        float sizeLength = 1.0f;
        float sizeHeight = 1.0f;

        if (m_beierSize > 10)
        {
            sizeLength = 0.1f * m_LineSize;
        }

        uint curSize = 0;
        // Interior points share the middle 0.6 of the texture. With m_beierSize 10, length is
        // 0.075 and k 4 maps to u 0.425. The first and last segments are pinned to 0–0.2 and 0.8–1,
        // so the outer fifth of the texture always covers exactly one segment at each end.
        float length = (1.0f - (0.2f + 0.2f)) / ((float)m_beierSize - 2);
        float start = 0.2f;
        
        //物理方块平铺
        for (int j = 0; j < 2; j++)
        {
            for (int k = 0; k < (m_beierSize + 1); k++)
            {  
                // The values pinned at k = 1 and k = n − 1 equal what the interior formula would
                // give, 0.2 and 0.2 + (n − 2)·length = 0.8, so the u ramp is continuous. If n is
                // 2, k = 1 meets the k == 1 test first and gets 0.2. v is 0 on row 0 and 1 on row
                // 1.
                if(j == 0 && k == 0)
                {
                    m_lineUv[curSize] = new Vector2(0.0f, 0.0f);
                    curSize += 1;
                }
                else if(j == 0 && k == 1)
                {
                    m_lineUv[curSize] = new Vector2(0.2f, 0.0f);
                    curSize += 1;
                }
                else if (j == 0 && k == (m_beierSize - 1))
                {
                    m_lineUv[curSize] = new Vector2(0.8f, 0.0f);
                    curSize += 1;
                }
                else if (j == 0 && k == (m_beierSize))
                {
                    m_lineUv[curSize] = new Vector2(1.0f, 0.0f);
                    curSize += 1;
                }
                else if(j == 1 && k == 0)
                {
                    m_lineUv[curSize] = new Vector2(0.0f, 1.0f);
                    curSize += 1;
                }
                else if(j == 1 && k == 1)
                {
                    m_lineUv[curSize] = new Vector2(0.2f, 1.0f);
                    curSize += 1;
                }
                else if (j == 1 && k == (m_beierSize - 1))
                {
                    m_lineUv[curSize] = new Vector2(0.8f, 1.0f);
                    curSize += 1;
                }
                else if (j == 1 && k == (m_beierSize))
                {
                    m_lineUv[curSize] = new Vector2(1.0f, 1.0f);
                    curSize += 1;
                }
                else
                {
                    m_lineUv[curSize] = new Vector2(start + (k - 1) * length, j * sizeHeight);
                    curSize +=1;
                }
            }
        }

        // Built the same way as m_lineUv, with the same values.
        curSize = 0;
        m_shadowUv = new Vector2[uvSize];
        for (int j = 0; j < 2; j++)
        {
            for (int k = 0; k < (m_beierSize + 1); k++)
            {
                if (j == 0 && k == 0)
                {
                    m_shadowUv[curSize] = new Vector2(0.0f, 0.0f);
                    curSize += 1;
                }
                else if (j == 0 && k == 1)
                {
                    m_shadowUv[curSize] = new Vector2(0.2f, 0.0f);
                    curSize += 1;
                }
                else if (j == 0 && k == (m_beierSize - 1))
                {
                    m_shadowUv[curSize] = new Vector2(0.8f, 0.0f);
                    curSize += 1;
                }
                else if (j == 0 && k == (m_beierSize))
                {
                    m_shadowUv[curSize] = new Vector2(1.0f, 0.0f);
                    curSize += 1;
                }
                else if (j == 1 && k == 0)
                {
                    m_shadowUv[curSize] = new Vector2(0.0f, 1.0f);
                    curSize += 1;
                }
                else if (j == 1 && k == 1)
                {
                    m_shadowUv[curSize] = new Vector2(0.2f, 1.0f);
                    curSize += 1;
                }
                else if (j == 1 && k == (m_beierSize - 1))
                {
                    m_shadowUv[curSize] = new Vector2(0.8f, 1.0f);
                    curSize += 1;
                }
                else if (j == 1 && k == (m_beierSize))
                {
                    m_shadowUv[curSize] = new Vector2(1.0f, 1.0f);
                    curSize += 1;
                }
                else
                {
                    m_shadowUv[curSize] = new Vector2(start + (k - 1) * length, j * sizeHeight);
                    curSize += 1;
                }
            }
        }

    }

    void RevertUV()
    {
        // Negates u and v of every UV and reassigns them to both meshes, which must already exist
        // from CreateMesh. Running it twice restores the originals; ChangeDir's flag limits it to
        // once.
        for (int i = 0; i < m_lineUv.Length; i++)
        {
            m_lineUv[i].x = -m_lineUv[i].x;
            m_lineUv[i].y = -m_lineUv[i].y;
        }
        Mesh mesh = m_marchLine.GetComponent<MeshFilter>().mesh;
        mesh.uv = m_lineUv;


        for (int i = 0; i < m_shadowUv.Length; i++)
        {
            m_shadowUv[i].x = -m_shadowUv[i].x;
            m_shadowUv[i].y = -m_shadowUv[i].y;
        }
        Mesh shadowMesh = m_marchLineShadow.GetComponent<MeshFilter>().mesh;
        shadowMesh.uv = m_shadowUv;
    }

    //函数作用用于连接顶点
    void CreateIndex()
    {
        // Two triangles (six indices) per segment. The outer loop runs only for j = 0, joining row
        // 0 to row 1. Example n = 10, k = 0: curVal 0 and nexVal 11 give triangles (0,12,1) and
        // (0,11,12), the quad between columns 0 and 1.
        int trisSize = Mathf.FloorToInt(m_beierSize * 1 * 6);
        m_lineTri = new int[trisSize];
        uint curSize = 0;
        for (int j = 0; j < 1; j++)
        {
            for (int k = 0; k < m_beierSize; k++)
            {
                int tmpVal = Mathf.FloorToInt(m_beierSize) + 1;
                int curVal = k + j * tmpVal;
                int nexVal = k + (j + 1) * tmpVal;
                m_lineTri[curSize] = curVal;
                m_lineTri[curSize + 1] = nexVal + 1;
                m_lineTri[curSize + 2] = curVal + 1;

                m_lineTri[curSize + 3] = curVal;
                m_lineTri[curSize + 4] = nexVal;
                m_lineTri[curSize + 5] = nexVal + 1;

                curSize += 6;
            }
        }

        
        // The shadow has the same vertex order, so it reuses the same index pattern.
        trisSize = Mathf.FloorToInt(m_beierSize * 1 * 6);
        m_shadowTri = new int[trisSize];
        curSize = 0;
        for (int j = 0; j < 1; j++)
        {
            for (int k = 0; k < m_beierSize; k++)
            {
                int tmpVal = Mathf.FloorToInt(m_beierSize) + 1;
                int curVal = k + j * tmpVal;
                int nexVal = k + (j + 1) * tmpVal;
                m_shadowTri[curSize] = curVal;
                m_shadowTri[curSize + 1] = nexVal + 1;
                m_shadowTri[curSize + 2] = curVal + 1;

                m_shadowTri[curSize + 3] = curVal;
                m_shadowTri[curSize + 4] = nexVal;
                m_shadowTri[curSize + 5] = nexVal + 1;

                curSize += 6;
            }
        }
    }
}
