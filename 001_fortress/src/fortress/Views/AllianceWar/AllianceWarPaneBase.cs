/*
 * Shows an alliance-war pane only after an optional start-up network request, and runs that
 * request at most once per INIT_NET_REQ_INTERVAL of GameMainCS.unixtime. Show first marks the pane
 * registered. It then either runs the callback given to SetInitNetReqFunc, and nothing appears
 * until the subclass calls InitNetRequestEnd, or it shows the pane at once. Every hide and clean
 * path unregisters, which also clears the callback, so a subclass has to set the callback again
 * before each Show for the request to run.
 */
using System;
using fortress.Controllers.AllianceWar;
using fortress.Views.Common;

namespace fortress.Views.AllianceWar
{
    public abstract class AllianceWarPaneBase : NGUIPaneBase, AllianceWarUIEvtManager.IObserver
    {
        protected const long INIT_NET_REQ_INTERVAL = 10;
        protected  long nextInitNetReqTime = 0;
        private bool IsEvtRegisted { get; set; }

        /// <summary>
        /// Returns true only on the change from unregistered to registered; a second call without
        /// an unregister in between returns false.
        /// </summary>
        public virtual bool RegisterUIHandler()
        {
            if (!IsEvtRegisted)
            {
                IsEvtRegisted = true;
                return true;
            }
            return false;
        }

        public virtual bool UnRegisterUIHandler()
        {
            UnSetInitNetReqFunc();
            if (IsEvtRegisted)
            {
                IsEvtRegisted = false;
                return true;
            }
            return false;
        }


        private event Action mInitNetRequestDelegate;

        protected virtual void SetInitNetReqFunc(Action initNetReqFunc)
        {
            mInitNetRequestDelegate = initNetReqFunc;
        }

        protected virtual void UnSetInitNetReqFunc()
        {
            mInitNetRequestDelegate = null;
        }

        protected virtual void InitNetRequestEnd()
        {
            // Sets the earliest time for the next request. For example, finishing at unixtime 1000
            // means any Show at 1010 or earlier skips the request and shows directly.
            nextInitNetReqTime = GameMainCS.unixtime() + INIT_NET_REQ_INTERVAL;
            base.Show();
        }

        public override void Show()
        {
            RegisterUIHandler();
            if (mInitNetRequestDelegate != null)
            {
                // The test is strict less-than, so at exactly nextInitNetReqTime the request is
                // still skipped.
                if (nextInitNetReqTime < GameMainCS.unixtime())
                {
                    mInitNetRequestDelegate();
                }
                else
                {
                    base.Show();
                }

            }
            else
            {
                base.Show();
            }
        }

        public override void Hide()
        {
            UnRegisterUIHandler();
            base.Hide();
        }

        public override void HideImmediately()
        {
            UnRegisterUIHandler();
            base.HideImmediately();
        }

        public override void HideAndClean()
        {
            UnRegisterUIHandler();
            base.HideAndClean();
        }

        public override void CleanImmediately()
        {
            UnRegisterUIHandler();
            base.CleanImmediately();
        }
    }
}
