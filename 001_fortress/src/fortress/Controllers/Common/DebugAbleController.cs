/*
 * Routes Unity's Awake into the virtual AwakeInit, so subclasses add startup work there, and keeps
 * a serialized debug flag that OnDebugEnable overwrites.
 */
using UnityEngine;

namespace fortress.Controllers.Common
{
    public class DebugAbleController : MonoBehaviour
    {
        [SerializeField]
        protected bool mIsDebug;

        private void Awake()
        {
            AwakeInit();
        }

        protected virtual void AwakeInit()
        {
        }

        public virtual void OnDebugEnable(bool isDebug)
        {
            mIsDebug = isDebug;
        }
    }
}
