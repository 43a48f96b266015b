/*
 * On Awake, applies TargetFrame as the application frame rate and then removes this component.
 */
using UnityEngine;

namespace Assets.Script.Common
{
    public class SetTargetFrame : MonoBehaviour
    {
        public int TargetFrame = 60;

        protected void Awake()
        {
            Application.targetFrameRate = TargetFrame;
            Destroy(this);
        }
    }
}
