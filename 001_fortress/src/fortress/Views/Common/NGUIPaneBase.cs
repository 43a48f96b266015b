/*
 * Adds lazy initialization, one-shot show and hide callbacks, and animated hiding to NGUIItem.
 * When an animationCom is set, Show enables it to start the show tweens. Hide and HideAndClean
 * disable it to start the hide tweens, then wait out its hide duration in a coroutine on CoHelper
 * before finishing.
 */
using System;
using System.Collections;

using UnityEngine;
using System.Collections.Generic;

namespace fortress.Views.Common
{
    public abstract class NGUIPaneBase : NGUIItem
    {
        public NGUIPaneAnimationCom animationCom;
        
        /// <summary>
        /// The callbacks are cleared after firing, so each registration runs at most once.
        /// </summary>
        private event Action mOnShowStart;
        private event Action<NGUIPaneBase> mOnHideEnd;

        protected override void AwakeInit()
        {
            base.AwakeInit();
        }

        public bool initialized { get; private set; }

        public virtual void Init()
        {
            initialized = true;
        }

        public void InitWithObject(object obj)
        {
            Init ();
            OnInitWithData(obj);
        }

        protected virtual void OnInitWithData(object obj)
        {
            // Subclasses override this to use the data passed to InitWithObject, which runs Init
            // first.
            Debug.Log(string.Empty);
        }
        
        public void RegistShowStartEvt(Action onShowStart)
        {
            if(onShowStart != null)
            {
                mOnShowStart += onShowStart;
            }
        }

        public override void Show()
        {
            if (!initialized)
            {
                Init();
            }

            base.Show();

            if(mOnShowStart != null)
            {
                // Fires after base.Show, even when the pane was already active and base.Show
                // returned early.
                mOnShowStart();
                mOnShowStart = null;
            }
            if(animationCom != null)
            {
                animationCom.enabled = true;
            }
        }

        public float GetShowDuration()
        {
            if(animationCom != null)
            {
                return animationCom.GetDuration(false);
            }
            return 0;
        }

        public void RegistHideEndEvt(Action<NGUIPaneBase> onHideEnd)
        {
            if(onHideEnd != null)
            {
                mOnHideEnd += onHideEnd;
            }
        }

        public override void Hide()
        {
            // The animated path is taken only while the pane counts as active. Otherwise HideEnd
            // runs at once and still fires the hide callbacks.
            if (IsActive && animationCom != null)
            {
                CoHelper.Instance.StartCo(DelayHide());
            }
            else
            {
                HideEnd();
            }
        }

        private IEnumerator DelayHide()
        {
            animationCom.enabled = false;
            yield return new WaitForSeconds(animationCom.GetDuration(true));
            // The pane may have been destroyed during the wait, and Unity's equality makes a
            // destroyed component compare equal to null.
            if(this == null || transform == null)
            {
                yield break;
            }
            HideEnd();
        }

        protected virtual void HideEnd()
        {
            if(mOnHideEnd != null)
            {
                mOnHideEnd(this);
                mOnHideEnd = null;
            }
            // The callbacks fire before the base Hide deactivates the object.
            base.Hide();
        }

        public virtual void HideImmediately()
        {
            // Skips the animation and the hide-end callbacks, which stay registered for a later
            // hide.
            base.Hide();
        }

        public void ClearEventHook()
        {
            mOnShowStart = null;
            mOnHideEnd = null;
        }

        public override void HideAndClean()
        {
            if(IsActive && animationCom != null)
            {
                CoHelper.Instance.StartCo(DelayHideAndClean());
            }
            else
            {
                HideAndCleanEnd();
            }
        }

        private IEnumerator DelayHideAndClean()
        {
            animationCom.enabled = false;
            yield return new WaitForSeconds(animationCom.GetDuration(true));
            if(this == null || transform == null)
            {
                yield break;
            }
            HideAndCleanEnd();
        }

        protected virtual void HideAndCleanEnd()
        {
            ClearEventHook();
            // Events are cleared before destruction, so pending hide-end callbacks never fire on
            // this path.
            base.HideAndClean();
        }

        public virtual void CleanImmediately()
        {
            ClearEventHook();
            base.HideAndClean();
        }

        private void OnDestroy()
        {
            ClearEventHook();
        }
    }
}
