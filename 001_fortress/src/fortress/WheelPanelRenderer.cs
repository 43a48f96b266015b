/*
 * Composes the fortress wheel panel from many separately textured WheelRenderLayer quads plus one
 * WheelRenderer, and plays its timed animations. Init must run first: it creates the wheel
 * renderer and hides the fly key, jackpot, arrow light and rolling-circle layers until an
 * animation shows them, and Draw and DrawFlyKey do nothing before it. Other code gets the raw
 * layers through the properties and fills them with faces and textures; Draw then paints them in a
 * fixed order. The chest-door, fly-key and arrow-flash coroutines are started through CoHelper and
 * change layer location, scale, color and enabled state each frame, so the next Draw shows the
 * change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace fortress
{
    public class WheelPanelRenderer
    {
        private WheelRenderer wheelRenderer = null;   
        private WheelUVStore uvStore = null;

        /// <summary>
        /// Set only when a chest slide finishes, so it lags the animation by 0.35 seconds;
        /// OpenChestDoor compares against it to skip a request for the state already reached.
        /// </summary>
        private bool isChestDoorOpen = false;
        private bool isInited = false;
        /// <summary>
        /// Polled each frame by Co_FlashArrowLight; clearing it is the only way the flash loop is
        /// told to hide its layers and end.
        /// </summary>
        private bool isFlashArrowLight = false;       

        /// <summary>
        /// Multiplier for a grayed-out spin button: RGB scaled to 55%, alpha kept at 1.
        /// </summary>
        private readonly Color DARKEN = new Color(0.55f, 0.55f, 0.55f, 1f);
        private readonly Color NORMAL = new Color(1f, 1f, 1f, 1f);

        public enum SpinButtonStatus
        {
            None,
            ActivateByGem,
            ActivateByToken,
        }

        private WheelUIBuilder uiBuilder;

        private WheelRenderLayer layerJackpot = new WheelRenderLayer();
        private WheelRenderLayer layerChestUp = new WheelRenderLayer();
        private WheelRenderLayer layerChestDown = new WheelRenderLayer();
        private WheelRenderLayer layerBackGround = new WheelRenderLayer();
        private WheelRenderLayer layerAvatar = new WheelRenderLayer();
        private WheelRenderLayer layerMiddle = new WheelRenderLayer();
        private WheelRenderLayer layerKeyLock = new WheelRenderLayer();
        private WheelRenderLayer layerKeyHole = new WheelRenderLayer();
        private WheelRenderLayer layerKeyHoleOpen = new WheelRenderLayer();
        private WheelRenderLayer layerFlyKey = new WheelRenderLayer();
        private WheelRenderLayer layerArrow = new WheelRenderLayer();
        private WheelRenderLayer layerArrowLight = new WheelRenderLayer();
        private WheelRenderLayer layerSpinButton = new WheelRenderLayer();

        private WheelRenderLayer layerSmallRollingCircle = new WheelRenderLayer();
        private WheelRenderLayer layerBigRollingCircle = new WheelRenderLayer();

        private WheelRenderLayer layerChestBack = new WheelRenderLayer();
        private WheelRenderLayer layerSquareBlack = new WheelRenderLayer();

        private SpinButtonStatus spinButtonStatus = SpinButtonStatus.ActivateByGem;

        public void Init(WheelUIBuilder builder)
        {
            uiBuilder = builder;
            wheelRenderer = new WheelRenderer();
            wheelRenderer.Init(builder);

            isInited = true;
            // These layers start hidden; their coroutines enable them for an animation and disable
            // them again at its end (the jackpot only when the door closes).
            layerFlyKey.Enabled = false;

            layerJackpot.Enabled = false;

            layerArrowLight.Enabled = false;

            layerSmallRollingCircle.Enabled = false;
		    layerBigRollingCircle.Enabled = false;
				
        }

        public WheelRenderer Wheel
        {
            get { return wheelRenderer; }
        }

        public WheelRenderLayer LayerBackGround
        {
            get { return layerBackGround; }
        }

        public WheelRenderLayer LayerAvatar
        {
            get { return layerAvatar; }
        }

        public WheelRenderLayer LayerKeyHole
        {
            get { return layerKeyHole; }
        }

        public WheelRenderLayer LayerKeyHoleOpen
        {
            get { return layerKeyHoleOpen; }
        }

        public WheelRenderLayer LayerChestUp
        {
            get { return layerChestUp; }
        }

        public WheelRenderLayer LayerChestDown
        {
            get { return layerChestDown; }
        }

        public WheelRenderLayer LayerFlyKey
        {
            get { return layerFlyKey; }
        }

        public WheelRenderLayer LayerKeyLock
        {
            get { return layerKeyLock; }
        }

        public WheelRenderLayer LayerArrow
        {
            get { return layerArrow; }
        }

        public WheelRenderLayer LayerArrowLight
        {
            get { return layerArrowLight; }
        }

        public WheelRenderLayer LayerJackpot
        {
            get { return layerJackpot; }
        }

        public WheelRenderLayer LayerMiddle
        {
            get { return layerMiddle; }
        }

        public WheelRenderLayer LayerSpinButton
        {
            get { return layerSpinButton; }
        }

        public WheelRenderLayer LayerSmallRollingCircle
        {
            get { return layerSmallRollingCircle; }
        }

        public WheelRenderLayer LayerBigRollingCircle
        {
            get { return layerBigRollingCircle; }
        }

        public WheelRenderLayer LayerChestBack
        {
            get { return layerChestBack; }
        }

        public WheelRenderLayer LayerSquareBlack
        {
            get { return layerSquareBlack; }
        }

        /// <summary>
        /// Each layer draws immediately, so the call order here is the paint order: the wheel comes
        /// after the chest and key layers and before the arrow, spin button and rolling circles.
        /// </summary>
        public void Draw()
        {
            if (isInited)
            {
                layerAvatar.Draw();
                layerChestBack.Draw();
                layerJackpot.Draw();
                layerChestUp.Draw();
                layerChestDown.Draw();
                layerBackGround.Draw();
                layerSquareBlack.Draw();
                layerMiddle.Draw();
                layerKeyLock.Draw();
                layerKeyHole.Draw();
                layerKeyHoleOpen.Draw();
                wheelRenderer.Draw();
                layerArrow.Draw();
                layerArrowLight.Draw();
                layerSpinButton.Draw();
                layerSmallRollingCircle.Draw();
                layerBigRollingCircle.Draw();
            }
        }

        /// <summary>
        /// Kept out of Draw so the caller decides when the flying key is painted relative to
        /// everything Draw paints.
        /// </summary>
        public void DrawFlyKey()
        {
            if (isInited)
            {
                layerFlyKey.Draw();               
            }
        }

        public void ToggleOpenChestDoor()
        {
            // Inverts the last completed state; while a slide is running that flag still holds the
            // old state.
            OpenChestDoor(!isChestDoorOpen);
        }

        /// <summary>
        /// Each call starts a new loop, which runs until StopFlashArrowLight clears the flag.
        /// </summary>
        public void StartFlashArrowLight()
        {
            isFlashArrowLight = true;
            CoHelper.Instance.StartCo(Co_FlashArrowLight());
        }

        public void StopFlashArrowLight()
        {
            // Only clears the flag; the running loop notices it on its next frame, after one more
            // color update, and then hides the three layers.
            isFlashArrowLight = false;
        }

        /// <summary>
        /// Returns null when the door is already in the requested state, so a caller waiting on the
        /// result must accept a null Coroutine.
        /// </summary>
        public Coroutine OpenChestDoor(bool isOpen)
        {
            if (isChestDoorOpen == isOpen)
            {
                return null;
            }
            return CoHelper.Instance.StartCo(Co_OpenChestDoor(isOpen));
        }

        /// <summary>
        /// keyHoleSlot is passed to uiBuilder.GetKeyHolePos to find where the key lands.
        /// </summary>
        public Coroutine FlyKeyToKeyHole(int keyHoleSlot)
        {
            return CoHelper.Instance.StartCo(Co_FlyKeyToKeyHole(keyHoleSlot));
        }

        public void GrayoutSpinButton(bool isGrayOut)
        {
            if (isGrayOut)
            {
                layerSpinButton.MulColor = DARKEN;       
            }
            else
            {
                layerSpinButton.MulColor = NORMAL;  
            }
        }

        /// <summary>
        /// Slides the two chest halves apart (or back together) over 0.35 seconds and, when
        /// opening, fades the jackpot layer in over 1.2 seconds counted from the same start.
        /// </summary>
        private IEnumerator Co_OpenChestDoor(bool isOpen)
        {
            if (isOpen)
            {
                // Enabled fully transparent so the fade starts from invisible rather than popping
                // in.
                layerJackpot.Enabled = true;
                layerJackpot.MulColor = new Color(1f, 1f, 1f, 0f);
            }

            float distance = 0f;       
            float chestAlpha = 0f;
            float totalTimePast = 0f;
            while (true)
            {
                totalTimePast += Time.deltaTime;

                if (isOpen)
                {
                    // Mathf.Lerp clamps t to 0..1, so late frames hold the end value. Opening
                    // example: at 0.175 s the distance is -47.4, so the upper half sits at y =
                    // -47.4 and the lower half at y = 47.4.
                    distance = -Mathf.Lerp(0f, 94.8f, totalTimePast / 0.35f);   
                    chestAlpha = Mathf.Lerp(0f, 1f, totalTimePast / 1.2f);
                    layerJackpot.MulColor = new Color(1, 1, 1, chestAlpha);
                }
                else
                {
                    // Closing runs the same path backwards, from -94.8 to 0.
                    distance = -Mathf.Lerp(94.8f, 0f, totalTimePast / 0.35f);  
                }

                
                layerChestUp.Location = new Vector2(0, distance);
                layerChestDown.Location = new Vector2(0, -distance);

                // Past 0.35 s the halves snap to their exact end positions so frame timing cannot
                // leave them short; the open flag is updated only here.
                if (totalTimePast > 0.35f)
                {
                    if (isOpen)
                    {
                        distance = -94.8f;
                    }
                    else
                    {
                        // Closing hides the jackpot at once, without fading it out.
                        layerJackpot.Enabled = false;
                        distance = 0f;
                    }

                    layerChestUp.Location = new Vector2(0, distance);
                    layerChestDown.Location = new Vector2(0, -distance);
                    isChestDoorOpen = isOpen;
                    break;
                }

                yield return 0;
            }
            if (isOpen)
            {
                // The fade continues on the same clock, so the jackpot reaches full alpha 1.2 s
                // after the slide began, not after it ended.
                while (true)
                {
                    totalTimePast += Time.deltaTime;
                    chestAlpha = Mathf.Lerp(0f, 1f, totalTimePast / 1.2f);
                    layerJackpot.MulColor = new Color(1, 1, 1, chestAlpha);

                    if (totalTimePast > 1.2f)
                    {
                        break;
                    }
                    yield return 0;
                }
            }     
        }

        private IEnumerator Co_FlyKeyToKeyHole(int keyHole)
        {

            // The key starts 85 units lower in y than the wheel center.
            Vector2 fromPos = uiBuilder.WheelCenter - new Vector2(0f, 85f);
            Vector2 toPos = uiBuilder.GetKeyHolePos(keyHole);

            float fromScale = 1f;
            float toScale = 0.5f;

            layerFlyKey.Location = new Vector2(fromPos.x, fromPos.y);
            layerFlyKey.Enabled = true;
            layerFlyKey.Enabled = true;
            // The key is shown at its start for 0.1 s; the flight clock starts only after this
            // wait.
            yield return new WaitForSeconds(0.1f);

            float scale = 1f;
            float totalTimePast = 0f;
            while (true)
            {
                totalTimePast += Time.deltaTime;

                // Position and scale share one 0.75 s clock; at 0.375 s the key is halfway there
                // at scale 0.75, and clamped Lerp holds the target and scale 0.5 after that.
                Vector2 pos = Vector2.Lerp(fromPos, toPos, totalTimePast / 0.75f);
                scale = Mathf.Lerp(fromScale, toScale, totalTimePast / 0.75f);

                layerFlyKey.Location = pos;
                layerFlyKey.Scale = scale;

                if (totalTimePast > 0.75f)
                {
                    // After snapping onto the hole, the key stays visible for 0.5 s before it is
                    // hidden.
                    layerFlyKey.Location = new Vector2(toPos.x, toPos.y);
                    yield return new WaitForSeconds(0.5f);
                    layerFlyKey.Enabled= false;
                    break;
                }
                yield return 0;
            }
        }

        /// <summary>
        /// Pulses the arrow light and both rolling circles together and turns the circles with the
        /// wheel until isFlashArrowLight is cleared.
        /// </summary>
        private IEnumerator Co_FlashArrowLight()
        {
            float time = 0f;
            layerArrowLight.Enabled = true;
            // Add is passed to the shader as _ColorBlendMode 1 when the layer next applies its
            // changes.
            layerArrowLight.BlendMode = WheelRenderLayer.ColorBlendMode.Add;

            layerSmallRollingCircle.Enabled = true;
            layerSmallRollingCircle.BlendMode = WheelRenderLayer.ColorBlendMode.Add;
            layerBigRollingCircle.Enabled = true;
            layerBigRollingCircle.BlendMode = WheelRenderLayer.ColorBlendMode.Add;
							
								
	        Color startColor = new Color(0f, 0f, 0f, 1f); 
		    Color endColor = new Color(0.3f, 0.3f, 0.3f, 1f);
			
            while (true)
            {
                time += Time.deltaTime;

                // time wraps every 2 s: the first second ramps from black to 0.3 gray and the
                // second ramps back. Example: at 1.5 s the factor is 2 - 1.5 = 0.5, giving 0.15
                // gray.
                time %= 2f;
                Color color;
                if (time < 1)
                {
                    color = Color.Lerp(startColor, endColor, time / 1f);
                }
                else
                {
                    color = (Color.Lerp(startColor, endColor, (2 - time) / 1f));
                }

                layerArrowLight.MulColor = color;
                layerSmallRollingCircle.MulColor = color; 
                layerBigRollingCircle.MulColor = color;

                // wheelRenderer.Rotation is in radians, as RotationAngle expects; the small circle
                // turns with the wheel and the big one by the same angle the other way.
                layerSmallRollingCircle.RotationAngle = wheelRenderer.Rotation;
                layerBigRollingCircle.RotationAngle = -wheelRenderer.Rotation;

                // The flag is checked after this frame's update, so stopping takes effect on the
                // next frame: the layers are hidden and the coroutine ends.
                if (!isFlashArrowLight)
                {
                    layerArrowLight.Enabled = false;
                    layerSmallRollingCircle.Enabled = false;
                    layerBigRollingCircle.Enabled = false;
                    break;
                }
                yield return 0;
            }

        }
    }
}
