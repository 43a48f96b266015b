/*
 * Captures part of a camera's rendering into a new Texture2D and builds screen metrics for a
 * 640x960 layout. CaptureImage starts a CoHelper coroutine that waits for the end of the frame,
 * shifts the camera, renders, reads pixels and restores the position before handing the texture to
 * the callback. WheelGameScreenAdapter derives a logical screen size, an orthographic matrix over
 * it and a 2:3 background size that covers the screen.
 */
using UnityEngine;
using System;
using System.Collections;

namespace fortress
{
    public static class CameraCapturer
    {
        public static void CaptureImage(Camera camera, Rect area, Vector3 cameraPositionOffset, Action<Texture2D> callback)
        {
            CoHelper.Instance.StartCo(Co_CaptureImage(camera, area, cameraPositionOffset, callback));
        }
        private static IEnumerator Co_CaptureImage(Camera camera, Rect area, Vector3 cameraPositionOffset, Action<Texture2D> callback)
        {
            Vector3 oldPosition = camera.transform.position;

            yield return new WaitForEndOfFrame();
            Texture2D captured = new Texture2D((int)area.width, (int)area.height);

            camera.transform.position += cameraPositionOffset;
            camera.Render();

            // With no target texture, setting RenderTexture.active to null makes ReadPixels read
            // from the screen.
            RenderTexture.active = camera.targetTexture;
            captured.ReadPixels(area, 0, 0, false);
            captured.Apply();
            RenderTexture.active = null;

            camera.transform.position = oldPosition;

            callback(captured);
        }
    }

    public class WheelGameScreenAdapter
    {
        public static int TARGET_SCREEN_WIDTH = 640;
        public static int TARGET_SCREEN_HEIGHT = 960;
        // The height the wheel screen is laid out for (the target's); a taller logical screen has
        // room below it.
        public static int LOGIC_HEIGHT { get { return TARGET_SCREEN_HEIGHT; } }

        public static Matrix4x4 OrthoMatrix
        {
            get
            {
                Vector2 v = LogicScreenSize;
                // Top-left origin, with y growing downward.
                return Matrix4x4.Ortho(0, v.x, v.y, 0, 0, 100);
            }
        }

        public static Vector2 LogicScreenSize
        {
            get
            {
                // Integer arithmetic keeps width 640 when the screen is at least as tall as 2:3,
                // else height 960: 1080x2340 gives (640, 1386), 2048x1536 gives (1280, 960).
                float h = TARGET_SCREEN_WIDTH * Screen.height / Screen.width;
                if (h >= TARGET_SCREEN_HEIGHT)
                    return new Vector2(TARGET_SCREEN_WIDTH, h);
                else
                {
                    var w = TARGET_SCREEN_HEIGHT * Screen.width / Screen.height;
                    return new Vector2(w, TARGET_SCREEN_HEIGHT);
                }
            }
        }

        public static Vector2 BackSize
        {
            get
            {
                float vRate = (float)Screen.height / Screen.width;
                // Result always covers the screen at 2:3; 1080x2340 gives (1560, 2340).
                if (vRate > 1.5f)
                {
                    float w = Screen.height / 3f * 2f;
                    return new Vector2(w, Screen.height);
                }
                else
                {
                    return new Vector2(Screen.width, Screen.width * 3f / 2f);
                }
            }
        }
    }
}
