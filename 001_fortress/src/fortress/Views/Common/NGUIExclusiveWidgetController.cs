/*
 * Keeps one widget of allWidgets shown at a time. Push and Pop only record requests, and the next
 * Update plays the pushed widget's Once tweens forward and every other active widget's backwards.
 * Popped widgets wait in playingObject until their Once tweens stop, and are then deactivated if
 * disableAfterPopOver is set. The optional mask is switched off when nothing is playing or queued.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fortress.Views.Common
{
    public class NGUIExclusiveWidgetController : MonoBehaviour
    {
        [SerializeField]
        private bool disableAfterPopOver = false;
        [SerializeField]
        private GameObject maskOnShown;
        [SerializeField]
        private List<GameObject> maskExceptionWidgets;
        [SerializeField]
        private GameObject[] allWidgets;

        /// <summary>
        /// Holds a single pending push, so a second Push before Update turns the first target into
        /// a pop.
        /// </summary>
        private GameObject objectToPush;
        /// <summary>
        /// A set, so popping the same widget twice before Update plays its hide only once.
        /// </summary>
        private HashSet<GameObject> objectsToPop = new HashSet<GameObject>();
        private IList<GameObject> playingObject = new List<GameObject>();

        public void Push(GameObject targetWidget)
        {
            if (objectToPush != null)
            {
                Pop(objectToPush);
                objectToPush = null;
            }
            objectToPush = targetWidget;
            // The mask is only changed while inactive, so once shown it stays on even for an
            // exception widget.
            if (maskOnShown != null && !maskOnShown.activeSelf)
            {
                maskOnShown.SetActive(!maskExceptionWidgets.Contains(targetWidget));
            }
        }

        private void DoPush()
        {
            // Every other widget that is still active is queued for popping, and DoPop plays those
            // in the same Update.
            foreach (GameObject each in allWidgets)
            {
                if (each == objectToPush)
                {
                    PlayTargetTween(each, true);
                }
                else if (each.activeSelf)
                {
                    Pop(each);
                }
            }
            objectToPush = null;
        }

        public void Pop(GameObject widget)
        {
            objectsToPop.Add(widget);
        }

        private void DoPop()
        {
            foreach (GameObject each in objectsToPop)
            {
                PlayTargetTween(each, false);
                // A widget popped again while still playing is added a second time, and each entry
                // is removed on its own.
                playingObject.Add(each);
            }
            objectsToPop.Clear();
        }

        void Update()
        {
            if (objectToPush != null)
                DoPush();

            if (objectsToPop.Count > 0)
                DoPop();

            // Popped widgets are only deactivated (with disableAfterPopOver) once none of their Once
            // tweens is still enabled; a tweener disables itself when it ends.
            if (playingObject.Count > 0)
            {
                // Walks backwards so that RemoveAt does not shift unvisited entries.
                for (int i = playingObject.Count -1; i >= 0; --i)
                {
                    UITweener[] tweeners = playingObject[i].GetComponentsInChildren<UITweener>();
                    bool isAnimationOver = true;
                    foreach (UITweener tweener in tweeners)
                    {
                        //执行完成的动画为Once类型，因为Loop类型的动画不会改变激活状态
                        if (tweener.style == UITweener.Style.Once &&
                            tweener.enabled)
                        {
                            isAnimationOver = false;
                            break;
                        }
                    }
                    if (isAnimationOver)
                    {
                        if (disableAfterPopOver)
                            NGUITools.SetActive(playingObject[i], false);
                        playingObject.RemoveAt(i);
                    }
                }
                // Checked only inside this block, so the mask goes off on the frame the last
                // tracked widget finishes.
                if (maskOnShown != null && playingObject.Count == 0 && objectsToPop.Count == 0)
                    maskOnShown.SetActive(false);
            }
        }

        private void PlayTargetTween(GameObject target, bool forward)
        {
            // Only a forward play activates the target, so a backward play leaves an inactive
            // widget inactive.
            if (!NGUITools.GetActive(target) &&
                forward)
            {
                NGUITools.SetActive(target, true);
            }
            UITweener[] tweenArray = target.GetComponentsInChildren<UITweener>();
            // With no tweens to wait for, a hidden widget is deactivated at once; DoPop still tracks
            // it in playingObject, so Update switches the mask off.
            if (!forward &&
                disableAfterPopOver &&
                tweenArray.Length == 0 &&
                target.activeSelf)
            {
                try
                {
                    NGUITools.SetActive(target, false);
                }
                catch (System.Exception e)
                {
                    Debug.Log(e.ToString());
                }
            }
            // Loop and PingPong tweens are neither played here nor waited on in Update.
            foreach (UITweener tween in tweenArray)
            {
                if (tween.style == UITweener.Style.Once)
                {
                    tween.Play(forward);
                }
            }
        }
    }
}
