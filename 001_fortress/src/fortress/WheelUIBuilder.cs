/*
 * Lays out the wheel game screen by turning named UV entries from a WheelUVStore into faces on the
 * layers of a WheelPanelRenderer and its wheel renderer. The constructor fixes the wheel center
 * and puts the chest center 340 below it. Init must then supply the renderer, the shared texture
 * and the UV store before any other call, since every builder method reads them. InitUI builds the
 * static parts: backdrop, banners, chest doors, arrow and rolling circles. InitWheel draws the
 * data-driven parts: table, avatar, prizes, key holes and jackpot. UpdateKeyHoleStatus,
 * AddHighlight and AddSpinButtonLayer later rebuild single layers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace fortress
{
    public class WheelUIBuilder
    {
        /// <summary>
        /// Shared atlas that InitRenderLayer assigns as a layer's default source image; layers that
        /// need another image set SourceImage afterwards.
        /// </summary>
        private Texture2D wheelTexture;
        private WheelUVStore uvStore;
        /// <summary>
        /// Index returned by wheelRenderer.AddLayer for the four table quarters; reassigned on each
        /// AddWheelTable call.
        /// </summary>
        private int layerWheelTable;
        /// <summary>
        /// Caches one wheel-renderer layer per prize texture so that prizes sharing a texture are
        /// drawn on the same layer; Init creates it afresh.
        /// </summary>
        private Dictionary<Texture2D, int> itemLayersMap;
        /// <summary>
        /// Wheel-renderer layer for the winning-slot highlight; it is only assigned in
        /// AddWheelTable, so AddHighlight and ClearHighlight expect InitWheel to have run.
        /// </summary>
        private int layerHighlight;
        private WheelPanelRenderer wheelPanelRenderer;
        private WheelRenderer wheelRenderer;

        private Vector2 wheelCenter;
        /// <summary>
        /// Set once in the constructor; the chest, key holes, banners, pillars and plants are all
        /// placed relative to it.
        /// </summary>
        private Vector2 chestCenter;
        /// <summary>
        /// 转盘圆心位置，以屏幕左上角为原点
        /// </summary>
        public Vector2 WheelCenter
        {
            get
            {
                return wheelCenter;
            }
        }

        /// <summary>
        /// 宝箱中心位置
        /// 以屏幕左上角为原点
        /// </summary>
        public Vector2 ChestCenter
        {
            get
            {
                return chestCenter;
            }
        }

        /// <summary>
        /// keyHoleSlot is in [0,4]
        /// </summary>
        /// <param name="keyHoleSlot"></param>
        /// <returns></returns>
        public Vector2 GetKeyHolePos(int keyHoleSlot)
        {
            // Holes sit on a circle of radius 100 around chestCenter. Slot 0 has angle 90°, so cos
            // is 0 and sin is 1, giving (chestCenter.x, chestCenter.y + 100); slot 1 at 162° gives
            // about (chestCenter.x − 95.1, chestCenter.y + 30.9).
            float keyRadius = 100;
            float angle = GetKeyHoleAngle(keyHoleSlot);
            float x = Mathf.Cos(angle * Mathf.Deg2Rad) * keyRadius + chestCenter.x;
            float y = Mathf.Sin(angle * Mathf.Deg2Rad) * keyRadius + chestCenter.y;
            return new Vector2(x, y);
        }
        

        public float GetKeyHoleAngle(int keyHoleSlot)
        {
            // 5 × 360 / 25 is 72°, a fifth of a turn, so slots 0–4 land at 90°, 162°, 234°, 306°
            // and 378°; the slot is not wrapped, so larger values keep adding 72°.
            float angleSpan = 5f * 360f / 25f;
            float angle = 90f + angleSpan * keyHoleSlot;
            return angle;
        }

        /// <summary>
        /// Only positions are fixed here; the renderer, texture and UV store arrive later through
        /// Init.
        /// </summary>
        public WheelUIBuilder(Vector2 wheelCenter)
        {
            this.wheelCenter = wheelCenter;
            // With the origin at the top-left, adding 340 to y places the chest 340 below the
            // wheel center.
            this.chestCenter = this.wheelCenter + new Vector2(0, 340);
        }

        public void Init(WheelPanelRenderer wheelPanelRenderer, Texture2D wheelTexture, WheelUVStore uvStore)
        {
            this.wheelPanelRenderer = wheelPanelRenderer;
            // The wheel renderer is read from the panel once here, so a later change to the
            // panel's Wheel is not picked up.
            this.wheelRenderer = this.wheelPanelRenderer.Wheel;
            this.wheelTexture = wheelTexture;
            this.uvStore = uvStore;

            // Calling Init again replaces this cache, so texture-to-layer entries from before are
            // forgotten.
            this.itemLayersMap = new Dictionary<Texture2D, int>();
        }

        public void InitUI()
        {
            AddChestBack();
            AddBackGround();
            AddMiddleLayer();
            AddChestLayer();
            AddFlyingKeyLayer();
            AddArrowLayer();
            AddArrowLightLayer();
            AddRollingCircleLayer();
            AddSquareBlackLayer();
        }

        /// <summary>
        /// 添加开始游戏的按钮，按钮类型由uvName指定
        /// </summary>
        /// <param name="uvName"></param>
        public void AddSpinButtonLayer(string uvName)
        {
            // Clearing first makes each call replace the previous button rather than add a second
            // face, because AddLayerToWheelCenter only adds.
            wheelPanelRenderer.LayerSpinButton.Clear();
            AddLayerToWheelCenter(wheelPanelRenderer.LayerSpinButton, uvName);
        }

        public void AddHighlight(int wheelSlot)
        {
            // Only one highlight exists at a time: the layer is emptied before a new 250 × 250
            // face is placed 128 from the wheel center at the slot's mid angle, e.g. slot 2 at
            // 112.5°.
            wheelRenderer.ClearLayer(layerHighlight);
            float width = 250;
            float height = width;
            float distanceFromCenter = 128;
            wheelRenderer.AddItem(layerHighlight, uvStore.GetUv(WheelUVStore.UV_HIGH_LIGHT), new Vector2(width, height), GetWheelAngleFromSlot(wheelSlot), distanceFromCenter);
            wheelRenderer.EnableLayer(layerHighlight, true);
        }

        public void ClearHighlight()
        {
            // Empties and hides the layer; AddHighlight fills it and enables it again.
            wheelRenderer.ClearLayer(layerHighlight);
            wheelRenderer.EnableLayer(layerHighlight, false);
        }

        /// <summary>
        /// 使用转盘信息绘制宝箱
        /// </summary>
        /// <param name="wheelGameData"></param>
        public void InitWheel(WheelGameData wheelGameData)
        {
            // AddWheelTable runs first because it creates the table layer and then layerHighlight;
            // prize layers made afterwards through GetItemLayer are added after both.
            AddWheelTable(wheelGameData.wheelType);
            AddAvatarLayer(wheelGameData.heroType);
            // Each prize is placed by its own wheelSlot, so the dictionary's enumeration order
            // does not decide positions.
            foreach (var prize in wheelGameData.prizes.Values)
            {
                AddWheelGamePrize(prize);
            }
            // keyHoleStatus must contain the keys 0 to 4; each of the three key-hole methods reads
            // all five, and a missing key throws KeyNotFoundException.
            AddKeyHoleLayer(wheelGameData.keyHoleStatus);
            AddKeyHoleOpenLayer(wheelGameData.keyHoleStatus);
            AddKeyLockLayer(wheelGameData.keyHoleStatus);
            AddJackpot(wheelGameData.jackpot);
        }

        public void UpdateKeyHoleStatus(Dictionary<int, bool> keyHoleStatus)
        {
            // Each of these methods clears its own layer first, so calling this repeatedly
            // replaces the key-hole faces instead of stacking more.
            AddKeyHoleLayer(keyHoleStatus);
            AddKeyHoleOpenLayer(keyHoleStatus);
            AddKeyLockLayer(keyHoleStatus);
        }

        private void AddWheelGamePrize(WheelGamePrize prize)
        {
            var uvSize = uvStore.GetSize(prize.uvName);

            // The UV's height-to-width ratio is kept while the width is forced to a fixed value.
            // Key prizes get width 50 at radius 135; other prizes get width 75 when the ratio
            // exceeds 0.8 and 90 otherwise, at radius 155. Example: a 120 × 60 UV has ratio 0.5,
            // so it is drawn 90 × 45.
            float ratio = uvSize.y / uvSize.x;
            float width;
            float radius;
            if (prize.prizeType == WheelGamePrize.PrizeType.Key)
            {
                width = 50;
                uvSize.x = width;
                uvSize.y = uvSize.x * ratio;
                radius = 135;
            }
            else
            {
                if (ratio > 0.8f)
                {
                    width = 75;
                    uvSize.x = width;
                    uvSize.y = uvSize.x * ratio;
                }
                else
                {
                    width = 90;
                    uvSize.x = width;
                    uvSize.y = uvSize.x * ratio;
                }
                
                radius = 155;
            }
            // GetItemLayer adds a new wheel layer the first time a texture appears and reuses it
            // afterwards.
            int itemLayer = GetItemLayer(prize.texture);
            Rect uv = uvStore.GetUv(prize.uvName);
            // The position is given in wheel terms: GetWheelAngleFromSlot supplies the slot's mid
            // angle, and radius is the distance from the wheel center.
            wheelRenderer.AddItem(itemLayer, uvStore.GetUv(prize.uvName), uvSize, GetWheelAngleFromSlot(prize.wheelSlot), radius);
        }

        private void AddJackpot(WheelGamePrize prize)
        {
            WheelRenderLayer layer = wheelPanelRenderer.LayerJackpot;
            // The jackpot samples the prize's own texture rather than the shared atlas, which is
            // why InitRenderLayer is not called here.
            layer.SourceImage = prize.texture;
            WheelRenderFace face = new WheelRenderFace();
            Rect uv = uvStore.GetUv(prize.uvName);
            face.uv = uv;

            float width = 135;
            // Width is fixed at 135 and height follows the UV aspect; the rect is centered on
            // chestCenter.
            float height = CalcHeight(width, uv);
            face.rect = new Rect(
                x: chestCenter.x - width / 2,
                y: chestCenter.y - height / 2,
                width: width,
                height: height
                );
            layer.AddFace(face);
    

        }
        #region InitUI

        private void AddChestBack()
        {
            WheelRenderLayer layer = wheelPanelRenderer.LayerChestBack;
            InitRenderLayer(layer);
            // A scale of 3.14 on both axes with offset (−0.5, −0.5) centers the enlarged face on
            // chestCenter, because the offset is multiplied by the scaled size.
            AddFaceToLayer(layer, WheelUVStore.UV_CHEST_BACK, new Vector2(chestCenter.x, chestCenter.y), 3.14f, 3.14f, new Vector2(-0.5f, -0.5f));
        }

        private Vector3 GetItemCenterPos(float angle /*0~360*/, float distanceFromCenter/*大于0*/)
        {
            // Degrees become radians, then x = d·sin a and y = −d·cos a; angle 0 points toward
            // negative y and 90° toward positive x, e.g. angle 90 with d 100 gives about (100, 0,
            // 0).
            angle = Mathf.PI * angle / 180;
            Vector3 pos = new Vector3(distanceFromCenter * (float)Math.Sin(angle), -1 * distanceFromCenter * (float)Math.Cos(angle), 0);
            return pos;
        }


        private float GetWheelAngleFromSlot(int wheelSlot/*0~7*/)
        {
            // Eight slots of 45° each; adding half a span returns the slot's middle, e.g. slot 3
            // gives 3 × 45 + 22.5 = 157.5°. Slot 9 wraps to 1 (67.5°). A negative slot keeps its
            // sign under C# %, so −1 gives −22.5°.
            float angle = 360.0f / 8;
            wheelSlot %= 8;
            float wheelAngle = wheelSlot * angle + angle / 2;
            return wheelAngle;
        }

        private void AddMiddleLayer()
        {
            WheelRenderLayer layer = wheelPanelRenderer.LayerMiddle;
            InitRenderLayer(layer);
            WheelRenderFace face = new WheelRenderFace();

            face.uv = uvStore.GetUv(WheelUVStore.UV_BANNER_UP);
            Vector2 size = uvStore.GetSize(WheelUVStore.UV_BANNER_UP);
            float width = size.x;
            float height = size.y;
            // The upper banner row sits 330 above the wheel center. The left end piece is placed
            // so that its right edge lands at chestCenter.x − 140, and the mirrored right piece
            // starts at chestCenter.x + 140.
            float y = wheelCenter.y - 320 - 10;
            float x = chestCenter.x - width - 140;
            face.rect = new Rect(x, y, width, height);
            layer.AddFace(face);

            x = chestCenter.x + 140;
            // The mirror flag is not reset before the center tiles, so they are added with
            // Horizontal mirroring too.
            face.uvMirrorDirection = WheelRenderFace.UVMirrorDirection.Horizontal;
            face.rect = new Rect(x, y, width, height);
            layer.AddFace(face);

            face.uv = uvStore.GetUv(WheelUVStore.UV_BANNER_CENTER);
            size = uvStore.GetSize(WheelUVStore.UV_BANNER_CENTER);
            width = 70;
            height = size.y;
            // Four 70-wide tiles fill the 280 gap between the end pieces. Each tile is drawn 72
            // wide starting 1 to the left, so neighbours overlap and the row spans chestCenter.x −
            // 141 to chestCenter.x + 141.
            for (int i = 0; i < 4; i++)
            {
                x = chestCenter.x - 140 + 70 * i - 1;
                face.rect = new Rect(x, y, width + 2, height);
                layer.AddFace(face);
            }

            // A fresh face resets the mirror direction for the lower row's left end piece, which
            // sits 457 below the wheel center.
            face = new WheelRenderFace();
            face.uv = uvStore.GetUv(WheelUVStore.UV_BANNER_DOWN);
            size = uvStore.GetSize(WheelUVStore.UV_BANNER_DOWN);
            width = size.x;
            height = size.y;
            y = wheelCenter.y + 457;
            x = chestCenter.x - 144 - width;
            face.rect = new Rect(x, y, width, height);
            layer.AddFace(face);

            x = chestCenter.x + 144;
            face.uvMirrorDirection = WheelRenderFace.UVMirrorDirection.Horizontal;
            face.rect = new Rect(x, y, width, height);
            layer.AddFace(face);

            face.uv = uvStore.GetUv(WheelUVStore.UV_BANNER_CENTER);
            size = uvStore.GetSize(WheelUVStore.UV_BANNER_CENTER);
            width = 70;
            height = size.y;
            // In the lower row the tiles step 72 and are drawn 74 wide from 1 to the left.
            // Relative to chestCenter.x, tile 0 covers −145 to −71 and tile 3 covers 71 to 145, so
            // neighbours overlap by 2 and the row meets end pieces placed at ±144.
            for (int i = 0; i < 4; i++)
            {
                x = chestCenter.x - 144 + 72 * i - 1;
                face.rect = new Rect(x, y, width + 4, height);
                layer.AddFace(face);
            }
        }

        private void AddBackGround() 
        {
            WheelRenderLayer layer = wheelPanelRenderer.LayerBackGround;
            InitRenderLayer(layer);
            WheelRenderFace face = new WheelRenderFace();

            face.uv = uvStore.GetUv(WheelUVStore.UV_TITLE_BAR);
            Vector2 size = uvStore.GetSize(WheelUVStore.UV_TITLE_BAR);
            // The title bar spans the full logical screen width at the top-left corner and keeps
            // its UV height.
            float width = WheelGameScreenAdapter.LogicScreenSize.x;
            float height = size.y;
            float x = 0;
            float y = 0;
            face.rect = new Rect(x, y, width, height);
            layer.AddFace(face);

            face.uv = uvStore.GetUv(WheelUVStore.UV_PILLAR);
            size = uvStore.GetSize(WheelUVStore.UV_PILLAR);
            width = size.x;
            height = size.y;
            // Each pillar is made of two faces that meet at chestCenter.x: the left one ends there
            // and its mirrored copy starts there.
            x = chestCenter.x - width;
            y = chestCenter.y - 175;
            face.rect = new Rect(x, y, width, height);
            layer.AddFace(face);
            face.uvMirrorDirection = WheelRenderFace.UVMirrorDirection.Horizontal;
            face.rect = new Rect(x + width, y, width, height);
            layer.AddFace(face);

            // The second pillar pair repeats the layout 250 above the wheel center; the mirror
            // must be set back to None first because the same face object is reused.
            y = wheelCenter.y - 250;
            face.uvMirrorDirection = WheelRenderFace.UVMirrorDirection.None;
            face.rect = new Rect(x, y, width, height);
            layer.AddFace(face);
            face.uvMirrorDirection = WheelRenderFace.UVMirrorDirection.Horizontal;
            face.rect = new Rect(x + width, y, width, height);
            layer.AddFace(face);


            face.uv = uvStore.GetUv(WheelUVStore.UV_PLANT);
            face.uvMirrorDirection = WheelRenderFace.UVMirrorDirection.None;
            size = uvStore.GetSize(WheelUVStore.UV_PLANT);
            // The plants sit 130 above the chest center, one at chestCenter.x − 180 and a mirrored
            // one at chestCenter.x + 60.
            x = chestCenter.x - 180;
            y = chestCenter.y - 130;
            face.rect = new Rect(x, y, size.x, size.y);
            layer.AddFace(face);
            face.uvMirrorDirection = WheelRenderFace.UVMirrorDirection.Horizontal;
            x = chestCenter.x + 60;
            face.rect = new Rect(x, y, size.x, size.y);
            layer.AddFace(face);

            //适配15.5:9 for Iphone X
            if (WheelGameScreenAdapter.LogicScreenSize.y > WheelGameScreenAdapter.LOGIC_HEIGHT)
            {
                face.uv = uvStore.GetUv(WheelUVStore.UV_FOOTER_BAR);
                size = uvStore.GetSize(WheelUVStore.UV_FOOTER_BAR);
                width = WheelGameScreenAdapter.LogicScreenSize.x;
                // The footer fills the strip from LOGIC_HEIGHT down to the bottom of the logical
                // screen, so it is only added when the screen is taller than LOGIC_HEIGHT.
                height = WheelGameScreenAdapter.LogicScreenSize.y - WheelGameScreenAdapter.LOGIC_HEIGHT;
                x = 0;
                y = WheelGameScreenAdapter.LOGIC_HEIGHT;
                face.rect = new Rect(x, y, width, height);
                layer.AddFace(face);
            }
        }

        private void AddAvatarLayer(int heroType)
        {
            Texture2D heroImage;

            WheelRenderLayer layer = wheelPanelRenderer.LayerAvatar;
            InitRenderLayer(layer);
            WheelRenderFace face = new WheelRenderFace();

            // By default the avatar is the girl UV from the shared atlas at offset (30, 280);
            // these values stay when heroType is not in heroTypes or its texture does not load.
            face.uv = uvStore.GetUv(WheelUVStore.UV_GIRL);
            face.uvMirrorDirection = WheelRenderFace.UVMirrorDirection.None;

            Vector2 size = uvStore.GetSize(WheelUVStore.UV_GIRL);
            Vector2 pos = new Vector2(30, 280);
            // A listed hero swaps in the whole loaded texture (UV 0, 0, 1, 1), its pixel size and
            // its heroPos entry. heroPos is indexed with the same key, so it must hold every key
            // of heroTypes.
            if (WheelUVStore.heroTypes.ContainsKey(heroType))
            {
                var avatarName = WheelUVStore.heroTypes[heroType];
                if (TextureMgrCS.instance().LoadTextureByOTA(avatarName) != null)
                {
                    heroImage = TextureMgrCS.instance().LoadTextureByOTA(avatarName);
                    if (heroImage != null)
                    {

                        layer.SourceImage = heroImage;

                        face.uv = new Rect(0, 0, 1, 1);
                        size = new Vector2(heroImage.width, heroImage.height);
                        pos = WheelUVStore.heroPos[heroType];
                    }
                }
            }

            float width = size.x * 1;
            float height = size.y * 1;
            // pos.x pushes the image left past the screen's left edge, and pos.y lifts it above
            // the wheel center; hero 2 gives x = −130 and y = wheelCenter.y − 280.
            float x = -pos.x;
            float y = wheelCenter.y - pos.y;
            face.rect = new Rect(x, y, width, height);
            layer.AddFace(face);
        }

        private void AddFaceToLayer(WheelRenderLayer layer, string uvName, Vector2 pos, float scaleX, float scaleY, Vector2 offset /*偏移量，scale为1时的偏移量*/)
        {
            WheelRenderFace face = new WheelRenderFace();
            face.uv = uvStore.GetUv(uvName);
            Vector2 size = uvStore.GetSize(uvName);
            float width = size.x * scaleX;
            float height = size.y * scaleY;
            // offset is measured in units of the scaled size: (−0.5, −0.5) centers the face on
            // pos, while (0, 0) puts its top-left corner there.
            face.rect = new Rect(x: pos.x + offset.x * width, y: pos.y + offset.y * height, width: width, height: height);
            layer.AddFace(face);
        }
        
        private void AddLayerToWheelCenter(WheelRenderLayer layer, string uvName, float scale = 1.0f)
        {
            // The face is built around (0, 0), and the layer's Location is set to the wheel
            // center. This method only adds, so callers that repeat it must clear the layer first,
            // as AddSpinButtonLayer does.
            layer.Location = new Vector2(wheelCenter.x, wheelCenter.y);

            Vector2 size = uvStore.GetSize(uvName);
            InitRenderLayer(layer);
            WheelRenderFace face = new WheelRenderFace();
            face.uv = uvStore.GetUv(uvName);

            float width = size.x * scale;
            float height = size.y * scale;
            face.rect = new Rect(x: -width / 2, y: -height / 2, width: width, height: height);
            layer.AddFace(face);
        }

        private void AddRollingCircleLayer()
        {
            // Both rings use the same UV, drawn at 0.8 and 1.05 of its stored size.
            AddLayerToWheelCenter(wheelPanelRenderer.LayerSmallRollingCircle, WheelUVStore.UV_CIRCLE, 0.8f);
            AddLayerToWheelCenter(wheelPanelRenderer.LayerBigRollingCircle, WheelUVStore.UV_CIRCLE, 1.05f);
        }

        private void AddSquareBlackLayer()
        {
            WheelRenderLayer layer = wheelPanelRenderer.LayerSquareBlack;
            InitRenderLayer(layer);
            layer.MulColor = new Color(1, 1, 1, 0.6f);
            // The square UV is stretched to 100 × 10 times its stored size, with its top-left
            // corner at (0, 870).
            AddFaceToLayer(layer, WheelUVStore.UV_SQUARE_BLACK, new Vector2(0, 870), 100, 10, new Vector2(0, 0));
        }

        private void AddKeyHoleLayer(Dictionary<int /*0~4*/, bool> keyHoleStatus)
        {
            // Every slot 0–4 gets a 45 × 45 hole face centered on GetKeyHolePos, whatever its
            // opened flag; only the overlay layers differ by state.
            Vector2 size = new Vector2(45, 45);
            WheelRenderLayer layer = wheelPanelRenderer.LayerKeyHole;
            layer.Clear();
            InitRenderLayer(layer);
            WheelRenderFace face = new WheelRenderFace();
            Action<int, bool> AddHole = (keyHoleSlot, opened) => 
            {
                Vector2 keyHolePos = GetKeyHolePos(keyHoleSlot);
                float x = keyHolePos.x - size.x / 2;
                float y = keyHolePos.y - size.y / 2;
                face.rect = new Rect(x, y, size.x, size.y);
                face.uv = uvStore.GetUv(WheelUVStore.UV_KEY_HOLE);
                layer.AddFace(face);
            };
            AddHole(0, keyHoleStatus[0]);
            AddHole(1, keyHoleStatus[1]);
            AddHole(2, keyHoleStatus[2]);
            AddHole(3, keyHoleStatus[3]);
            AddHole(4, keyHoleStatus[4]);

        }

        private void AddKeyHoleOpenLayer(Dictionary<int /*0~4*/, bool> keyHoleStatus)
        {
            WheelRenderLayer layer = wheelPanelRenderer.LayerKeyHoleOpen;
            layer.Clear();
            InitRenderLayer(layer);

            WheelRenderFace face = new WheelRenderFace();
            Action<int, bool> AddHoleOpen = (keyHoleSlot, opened) =>
            {
                // Only opened slots get a face here. Its height is 45, its width follows the UV
                // aspect, and it is lifted 3.5 above the hole center.
                float keyHoleAngle = GetKeyHoleAngle(keyHoleSlot);
                Vector2 keyHolePos = GetKeyHolePos(keyHoleSlot);
                float holeWidth = 45;

                if (opened)
                {
                    Rect uv = uvStore.GetUv(WheelUVStore.UV_KEY_HOLE_OPEN);
                    face.uv = uv;
                    float width = holeWidth * (uv.width / uv.height);
                    float x = keyHolePos.x - width / 2;
                    float y = keyHolePos.y - holeWidth / 2 - 3.5f;
                    face.rect = new Rect(x, y, width, holeWidth);
                    // The rotation is 90 minus the slot angle about Vector3.back. Slot 0 (90°) is
                    // unrotated and slot 1 (162°) gets −72°, so each face turns with its place on
                    // the circle.
                    Quaternion rotate = Quaternion.AngleAxis(90 - keyHoleAngle, Vector3.back);
                    layer.AddFace(face, rotate);

                }
            };
            AddHoleOpen(0, keyHoleStatus[0]);
            AddHoleOpen(1, keyHoleStatus[1]);
            AddHoleOpen(2, keyHoleStatus[2]);
            AddHoleOpen(3, keyHoleStatus[3]);
            AddHoleOpen(4, keyHoleStatus[4]);

        }

        private void AddKeyLockLayer(Dictionary<int /*0~4*/, bool> keyHoleStatus)
        {
            WheelRenderLayer layer = wheelPanelRenderer.LayerKeyLock;
            layer.Clear();
            InitRenderLayer(layer);

            WheelRenderFace face = new WheelRenderFace();
            Action<int, bool> AddLock = (keyHoleSlot, opened) =>
            {
                float keyHoleAngle = GetKeyHoleAngle(keyHoleSlot);
                Vector2 keyHolePos = GetKeyHolePos(keyHoleSlot);
                // Every slot gets a lock face of height 30 with width from the UV aspect. Opened
                // slots use the unlocked UV and the rest use the locked one, with the same
                // rotation as the open-hole faces.
                float height = 30;
                Rect uv;
                if (opened)
                {
                    uv = uvStore.GetUv(WheelUVStore.UV_KEY_LOCK_UNLOCKED);
                }
                else
                {
                    uv = uvStore.GetUv(WheelUVStore.UV_KEY_LOCK_LOCKED);
                }
                face.uv = uv;
                float width = height * (uv.width / uv.height);
                float x = keyHolePos.x - width / 2;
                float y = keyHolePos.y - height / 2;
                face.rect = new Rect(x, y, width, height);
                Quaternion rotate = Quaternion.AngleAxis(90 - keyHoleAngle, Vector3.back);
                layer.AddFace(face, rotate);

            };
            AddLock(0, keyHoleStatus[0]);
            AddLock(1, keyHoleStatus[1]);
            AddLock(2, keyHoleStatus[2]);
            AddLock(3, keyHoleStatus[3]);
            AddLock(4, keyHoleStatus[4]);
        }

        private void AddChestLayer()
        {
            Vector2 size = uvStore.GetSize(WheelUVStore.UV_CHEST_DOOR_UP);
            float width = size.x;
            float height = size.y;

            InitRenderLayer(wheelPanelRenderer.LayerChestUp);
            WheelRenderFace face = new WheelRenderFace();
            Rect uv = uvStore.GetUv(WheelUVStore.UV_CHEST_DOOR_UP);
            face.uv = uv;
            // The upper door's bottom edge lands 15 below chestCenter.y while the lower door
            // starts 2 above it, so the two doors overlap around the chest center.
            face.rect = new Rect(chestCenter.x - width / 2, chestCenter.y - height + 15, width, height);
            wheelPanelRenderer.LayerChestUp.AddFace(face);

            InitRenderLayer(wheelPanelRenderer.LayerChestDown);
            face = new WheelRenderFace();
            uv = uvStore.GetUv(WheelUVStore.UV_CHEST_DOOR_DOWN);
            size = uvStore.GetSize(WheelUVStore.UV_CHEST_DOOR_DOWN);
            face.uv = uv;
            width = size.x;
            height = size.y;
            face.rect = new Rect(chestCenter.x - width / 2, chestCenter.y - 2, width, height);
            wheelPanelRenderer.LayerChestDown.AddFace(face);
        }

        private void AddWheelTable(int wheelType)
        {
            Rect uvTable = uvStore.GetUv(WheelUVStore.UV_WHEEL_TABLE);

            // The table first uses the shared atlas and UV_WHEEL_TABLE. If wheelType maps to a
            // table image that exists as a tile, a second layer is added with that sprite's image
            // and relative rect, and it replaces layerWheelTable, so the items go there.
            layerWheelTable = wheelRenderer.AddLayer(wheelTexture);
            if (WheelUVStore.tableTypes.ContainsKey(wheelType))
            {
                var imageName = WheelUVStore.tableTypes[wheelType];
                if (TextureMgrCS.instance().IsTileExist(imageName))
                {
                    var sprite = TextureMgrCS.instance().FetchSpriteByImageName(imageName);
                    uvTable = sprite.GetRelativeSourceRect(imageName);
                    layerWheelTable = wheelRenderer.AddLayer(sprite.getImage());
                }
            }

            float size = 220.5f;
            // 0.70710677 is √2 / 2, so each 220.5 square sits about 155.9 from the center, half
            // its diagonal. The four squares go at 45°, 135°, 225° and 315°, each with an extra
            // −45° turn given in radians.
            float distanceFromCenter = size * 0.70710677f;
            for (int i = 0; i != 4; i++)
            {
                wheelRenderer.AddItem(layerWheelTable, uvTable, new Vector2(size, size), i * 90 + 45, distanceFromCenter, -45 * Mathf.Deg2Rad);
            }
            // The highlight layer is added after the table layer and enabled at once; it stays
            // empty until AddHighlight fills it.
            layerHighlight = wheelRenderer.AddLayer(wheelTexture);
            wheelRenderer.EnableLayer(layerHighlight, true);
        }

        private void AddFlyingKeyLayer()
        {
            InitRenderLayer(wheelPanelRenderer.LayerFlyKey);
            WheelRenderFace face = new WheelRenderFace();
            Rect uv = uvStore.GetUv(WheelUVStore.UV_KEY);
            face.uv = uv;
            float width = 60;
            // The key is 60 wide with height from the UV aspect and is built around (0, 0); the
            // layer's Location starts it at the wheel center.
            float height = width * (uv.height / uv.width);
            face.rect = new Rect(-width / 2, -height / 2, width, height);
            wheelPanelRenderer.LayerFlyKey.AddFace(face);
            wheelPanelRenderer.LayerFlyKey.Location = new Vector2(wheelCenter.x, wheelCenter.y);
        }

        private void AddArrowLayer()
        {
            WheelRenderLayer layer = wheelPanelRenderer.LayerArrow;
            InitRenderLayer(layer);
            WheelRenderFace face = new WheelRenderFace();
            Rect uv = uvStore.GetUv(WheelUVStore.UV_ARROW);
            Vector2 size = uvStore.GetSize(WheelUVStore.UV_ARROW);
            face.uv = uv;
            float width = size.x * 0.8f;
            float height = size.y * 0.8f;
            // The arrow is drawn at 0.8 scale, centered horizontally on the wheel, with its center
            // 209 above the wheel center; the arrow light uses 201.
            face.rect = new Rect(wheelCenter.x - width / 2, wheelCenter.y - height / 2 - 209, width, height);
            layer.AddFace(face);
        }

        private void AddArrowLightLayer()
        {
            WheelRenderLayer layer = wheelPanelRenderer.LayerArrowLight;
            InitRenderLayer(layer);
            WheelRenderFace face = new WheelRenderFace();
            Rect uv = uvStore.GetUv(WheelUVStore.UV_ARROW_LIGHT);
            Vector2 size = uvStore.GetSize(WheelUVStore.UV_ARROW_LIGHT);
            face.uv = uv;
            float width = size.x * 0.8f;
            float height = size.y * 0.8f;
            face.rect = new Rect(wheelCenter.x - width / 2, wheelCenter.y - height / 2 - 201, width, height);
            layer.AddFace(face);
        }
        #endregion

        /// <summary>
        /// 初始化WheelRenderLayer
        /// </summary>
        /// <param name="layer"></param>
        private void InitRenderLayer(WheelRenderLayer layer)
        {
            // Only the source image is set here; AddAvatarLayer can later point SourceImage at a
            // hero texture.
            layer.SourceImage = wheelTexture;
        }


        private float CalcHeight(float width, Rect uv)
        {
            // Keeps the UV aspect: a width of 135 with a UV of 0.2 × 0.1 gives a height of 67.5.
            return width * (uv.height / uv.width);
        }

        private int GetItemLayer(Texture2D texture)
        {
            int itemLayer;
            // A texture seen before reuses its layer. A new texture gets a layer from
            // wheelRenderer.AddLayer and is remembered, so each texture keeps one layer until Init
            // replaces the map.
            if (itemLayersMap.TryGetValue(texture, out itemLayer))
            {
                return itemLayer;
            }
            itemLayer = wheelRenderer.AddLayer(texture);
            itemLayersMap[texture] = itemLayer;
            return itemLayer;
        }
    }
}
