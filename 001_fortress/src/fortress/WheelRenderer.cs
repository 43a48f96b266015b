/*
 * Lays out items around a wheel and rotates them as one. AddLayer creates a WheelRenderLayer per
 * texture, and AddItem queues an item placed by an angle in degrees and a distance from the center
 * on one of those layers. ApplyChanges, run from each Draw, turns queued items into rotated quads
 * once, empties the queue, then gives every layer the same rotation and the wheel center from the
 * WheelUIBuilder passed to Init, which must come before the first Draw. MulColor tints every
 * layer, which the light fade relies on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace fortress
{

    public class WheelRenderer
    {
        /// <summary>
        /// Wheel tint with the light off; wheelColor starts at it, so layers from AddLayer begin
        /// dim.
        /// </summary>
        public static Color DARKEST_COLOR = new Color(0.6f, 0.6f, 0.6f);
        public static Color LIGHTEST_COLOR = Color.white;

        class WheelRenderItem
        {
            public int layerIndex;
            public Rect uv;
            public float angleOnWheel;
            public float distanceFromWheelCenter;
            public float rotate;
            public Vector2 size;
        };

        /// <summary>
        /// Last value given to Rotation, normalized into [0, 2π) when the change is applied and
        /// kept raw when it was too small.
        /// </summary>
        private float m_radian;
        /// <summary>
        /// Normalized rotation last applied to the layers; new values are compared against it.
        /// </summary>
        private float curentRotation;
        private bool needUpdateColor;
        /// <summary>
        /// Set by AddItem, Rotation and Clear; ApplyChanges bakes queued items and re-rotates
        /// layers only while it is set.
        /// </summary>
        private bool needUpdate;
        private bool isOn;

        private WheelUIBuilder uiBuilder;

        private List<WheelRenderItem> roundItems = new List<WheelRenderItem>();
        private List<WheelRenderLayer> renderLayers = new List<WheelRenderLayer>();

        
        private Color wheelColor = DARKEST_COLOR;

        public int LayerCount
        {
            get { return this.renderLayers.Count; }
        }

        public bool IsOn
        {
            get { return isOn;}
            set { isOn = value; }
        }

        public void Init(WheelUIBuilder uiBuilder)
        {
            this.uiBuilder = uiBuilder;
        }

        public int AddLayer(Texture2D texture)
        {
            WheelRenderLayer layer = new WheelRenderLayer();
            layer.MulColor = wheelColor;
            renderLayers.Add(layer);
            layer.SourceImage = texture;
            return renderLayers.Count - 1;
        }

        public void AddItem(int layerIndex, Rect uv, Vector2 size, float angle, float distanceFromCenter, float addtionalRotation)
        {
            // The extra rotation arrives in radians and is stored in degrees, while angle stays in
            // degrees.
            addtionalRotation *= Mathf.Rad2Deg;
            roundItems.Add(new WheelRenderItem() { angleOnWheel = angle, uv = uv, distanceFromWheelCenter = distanceFromCenter, 
				size = size, rotate = addtionalRotation, layerIndex = layerIndex });
            needUpdate = true;
        }

        public void AddItem(int layerIndex, Rect uv, Vector2 inSize, float angle, float inRadius)
        {
            AddItem(layerIndex, uv, inSize, angle, inRadius, 0f);
        }

        public Color MulColor
        {
            get { return wheelColor; }
            set
            {
                wheelColor = value;
                needUpdateColor = true;
            }
        }

        public Color GetColor(int layerIndex)
        {
            var layer = renderLayers[layerIndex];
            return layer.MulColor;
        }

        public void SetColor(Color col, int layerIndex)
        {
            var layer = renderLayers[layerIndex];
            layer.MulColor = col;
            needUpdateColor = true;
        }

        public void EnableLayer(int layerIndex, bool enabled)
        {
            var layer = renderLayers[layerIndex];
            layer.Enabled = enabled;
        }

        public WheelRenderLayer GetLayer(int layerIndex)
        {
            // Returns null past the end; a negative index still reaches the list indexer and
            // throws.
            if (layerIndex < renderLayers.Count)
            {
                return renderLayers[layerIndex];
            }
            return null;
        }


        /// <summary>
        /// Returns null when the light is already in the requested state; isOn changes only when
        /// the fade ends.
        /// </summary>
        public Coroutine TurnOnWheelLight(bool isTurnOn)
        {
            if (isOn == isTurnOn)
            {
                return null;
            }
            return CoHelper.Instance.StartCo(Co_TurnOnWheelLight(isTurnOn));
        }
		
        public Coroutine ToggleWheelLight()
        {
            // No state check: this starts a fade toward the opposite of the current isOn, even
            // while another fade runs.
            return CoHelper.Instance.StartCo(Co_TurnOnWheelLight(!isOn));
        }

        public Coroutine HighlightStopSlot(int slotToStop)
        {
            return CoHelper.Instance.StartCo(Co_HighlightStopSlot(slotToStop));
        }

        private IEnumerator Co_TurnOnWheelLight(bool isTurnOn)
        {
            Debug.Log("Co_TurnOnWheelLight");
            Color startColor;
            Color endColor;
            if (isTurnOn)
            {
                startColor = DARKEST_COLOR;
                endColor = LIGHTEST_COLOR;
            }
            else
            {
                startColor = LIGHTEST_COLOR;
                endColor = DARKEST_COLOR;
            }

            float totalTimePast = 0f;
            while (true)
            {

                // Color is computed before time advances, so the first frame shows the exact start
                // color. Turning on at 0.35 s gives gray 0.8, halfway from 0.6 to 1; Lerp clamps
                // past 0.7 s.
                Color color = Color.Lerp(startColor, endColor, totalTimePast / 0.7f);

                // Going through MulColor sets needUpdateColor, so the next ApplyChanges tints
                // every layer.
                MulColor = color;

                totalTimePast += Time.deltaTime;

                if (totalTimePast > 0.7f)
                {
                    isOn = isTurnOn;
                    break;
                }

                yield return 0;
            }
        }

        private IEnumerator Co_HighlightStopSlot(int slotToStop)
        {
            // Asks uiBuilder to highlight the slot, then clears the highlight after 0.75 s.
            uiBuilder.AddHighlight(slotToStop);

            yield return new WaitForSeconds(0.75f);

            uiBuilder.ClearHighlight();
        }

        /// <summary>
        /// 轮盘旋转，更换轮盘的time由外面控制
        /// </summary>
        public float Rotation
        {
            get { return m_radian; }
            set
            {
                m_radian = value;

				// A change under half a degree (about 0.0087 rad) from the last applied rotation
				// is ignored; the getter then returns the raw value while the layers keep the old
				// angle.
				if (System.Math.Abs(m_radian - curentRotation) < 0.5f * Mathf.Deg2Rad)
				{
					return;
				}
				// Keeps only the fractional turn. Example: 7.0 rad is 1.114 turns, fraction 0.114,
				// so 0.717 rad; -1 rad is -0.159 turns, truncated to 0, so the fraction becomes
				// 0.841 and the result 5.283 rad.
				float rotationRelative0To1 = (float)(m_radian / (2 * Math.PI));
				int intpart = (int)rotationRelative0To1;
				float fracpart = (rotationRelative0To1 >= 0) ? (rotationRelative0To1 - intpart): (rotationRelative0To1 - intpart + 1);
				m_radian = fracpart * 2 * (float)(Mathf.PI);
                curentRotation = m_radian;
                needUpdate = true;
            }
        }

        /// <summary>
        /// 清空一个轮盘：1.清空容器roundItems；2.清空每一个回合的renderlayer；3.对rotation，currentRotaion重置为0；
        /// </summary>
        public void Clear()
        {
            // Queued items and layer geometry are dropped, but layers, textures and colors remain;
            // needUpdate makes the next ApplyChanges reset the layers' rotation to zero.
            this.roundItems.Clear();
            foreach (var renderLayer in renderLayers)
            {
                renderLayer.Clear();
            }
            m_radian = 0f;
            curentRotation = 0;
            needUpdate = true;
        }
		
		public void ClearLayer(int layerIndex)
        {
			renderLayers[layerIndex].Clear();
        }

        /// <summary>
        /// 绘制每一个renderLayer
        /// </summary>
        public void Draw()
        {
            ApplyChanges();
            foreach (var renderLayer in renderLayers)
            {
                // WheelRenderLayer.Draw checks Enabled as well; ApplyChanges above runs for all
                // layers either way.
                if (!renderLayer.Enabled)
                    continue;
                renderLayer.Draw();
            }
        }

        public void ApplyChanges()
        {
            if (needUpdateColor)
            {
                for (int i = 0; i < renderLayers.Count; i++)
                {
                    WheelRenderLayer r = renderLayers[i];
                    r.MulColor = wheelColor;                    
                }
                needUpdateColor = false;
            }
            if (!needUpdate)
            {
                return;             
            }
            needUpdate = false;
            foreach (var item in roundItems)
            {           
                // Adds 90 degrees, so angleOnWheel 0 maps to GetItemCenterPos(90) = (d, 0) and 90
                // maps to (0, d).
                float angle = item.angleOnWheel + 90f;
                Vector3 itemCenterPosRelative2Wheel = GetItemCenterPos(angle, item.distanceFromWheelCenter);
                // The rect is centered on that point in wheel-relative coordinates; the layer's
                // location later adds the wheel center.
                Rect itemRenderArea = new Rect(itemCenterPosRelative2Wheel.x - item.size.x * 0.5f, itemCenterPosRelative2Wheel.y - item.size.y * 0.5f, item.size.x, item.size.y);  
                // Turns the quad by its position angle plus its extra rotation, both in degrees,
                // so its orientation follows its place on the wheel.
                Quaternion rotation = Quaternion.AngleAxis(-angle - item.rotate, Vector3.back);
               
				// Appends a single layer, which covers an index equal to the current count; that
				// layer has no texture.
				if (renderLayers.Count <= item.layerIndex)
				{
					renderLayers.Add(new WheelRenderLayer());
				}
				var face = new WheelRenderFace();
				face.uv = item.uv;
				face.rect = itemRenderArea;
				renderLayers[item.layerIndex].AddFace(face, rotation);
            }
            // Items are baked into layer geometry once; with the queue empty, later updates only
            // re-rotate the layers.
            roundItems.Clear();
		
            var wheelPos = uiBuilder.WheelCenter;
            // All layers share one rotation about their location, the wheel center, so every item
            // turns together around it.
            var rotation1 = Quaternion.AngleAxis(-curentRotation*Mathf.Rad2Deg, Vector3.back);
            foreach (var l in renderLayers)
            {
                l.Rotation = rotation1;
                l.Location = new Vector2(wheelPos.x, wheelPos.y);
            }
        }

        /// <summary>
        /// 获取一个轮盘上的一块的坐标：（轮盘半径*西塔函数，-1*轮盘半径*余玄函数，0）：站在左侧向右看
        /// </summary>
        /// <param name="angle">轮盘的角度</param>
        /// <param name="distanceFromCenter">轮盘的半径</param>
        private Vector3 GetItemCenterPos(float angle, float distanceFromCenter)
        {
            // angle arrives in degrees and becomes radians; with x = d sin a and y = -d cos a, 0°
            // lies at (0, -d) and 90° at (d, 0).
            angle = Mathf.PI * angle / 180.0f;
            Vector3 pos = new Vector3(distanceFromCenter * (float)Math.Sin(angle), -1f * distanceFromCenter * (float)Math.Cos(angle), 0f);          
            return pos;
        }
    }
}
