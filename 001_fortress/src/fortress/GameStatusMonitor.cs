/*
 * A debug overlay active only when BuildSetting.DEBUG_MODE is above 0. Update counts frames and,
 * about once per second, recomputes frames per second and milliseconds per frame. Draw uses IMGUI
 * calls, so its caller must invoke it during an OnGUI pass. It shows a toggle button and, when
 * toggled on, a label with those figures and the app memory.
 */
using UnityEngine;

namespace fortress
{
    public class GameStatusMonitor : SingletonMonoBehaviour<GameStatusMonitor>
    {
        private bool mShowStatus;
        private float mLastInterval;
        private int mFrames;
        private float mFps;

        private float mMs;
        public Rect switchBtnRect = new Rect(186.0f, 2.0f, 116.0f, 60f);
        public Rect contentRect = new Rect(156.0f, 62.0f, 500.0f, 200f);
        private GUIStyle mContentGuiStyle = new GUIStyle();
        private float mUpdateInterval = 1f;

        protected override void Init()
        {
            base.Init();
            mContentGuiStyle.fontSize = 26;
            mContentGuiStyle.normal.textColor = Color.red;
            // A style built from scratch has no background, so the 1x1 texture gives the label a
            // box to draw on.
            mContentGuiStyle.normal.background = new Texture2D(1, 1);
            mContentGuiStyle.fixedWidth = 0.0f;
            mContentGuiStyle.fixedHeight = 0f;
            mContentGuiStyle.stretchHeight = true;
            mContentGuiStyle.stretchWidth = true;
        }

        public void Draw()
        {
            //如果是调试版本
            if (BuildSetting.DEBUG_MODE > 0)
            {
                if (GUI.Button(switchBtnRect, "Game Status"))
                {
                    mShowStatus = !mShowStatus;
                }

                if (mShowStatus)
                {
                    GUI.BeginGroup(contentRect);
                    GUI.Label(new Rect(0f, 0f, 500.0f, 28f), BuildFPSInfo(),
                        mContentGuiStyle);
                    GUI.EndGroup();
                }
            }
        }
        void Update()
        {
            if (BuildSetting.DEBUG_MODE > 0)
            {
                UpdateFPS();
            }
        }

        private string BuildFPSInfo()
        {
            // The native figure is divided by 1024 twice and appended unformatted, unlike the ms
            // and FPS values, which have fixed decimals.
            double memSize = NativeCaller.getInstance().GetAppMemeory() / 1024.0 / 1024.0;
            return mMs.ToString("f1") + "ms " + mFps.ToString("f2") + "FPS,Memory is " + memSize;
        }

        private void UpdateFPS()
        {
            ++mFrames;
            float timeNow = Time.realtimeSinceStartup;
            // Averages over the whole elapsed window: 55 frames in 1.1 s gives 50 FPS and 20 ms.
            // Since mLastInterval starts at 0, the first window runs from startup.
            if (timeNow > mLastInterval + mUpdateInterval)
            {
                mFps = mFrames / (timeNow - mLastInterval);
                // mFrames is at least 1 here, so mFps is positive; the floor only guards the
                // division.
                mMs = 1000.0f / Mathf.Max(mFps, 0.00001f);
                mFrames = 0;
                mLastInterval = timeNow;
            }
        }

    }
}
