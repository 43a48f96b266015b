/*
 * Sets the UIRoot manual height from the camera's aspect ratio. Each list entry's RateRange is
 * read as width over height, so (16, 9) stands for about 1.778, and the entry matches when the
 * aspect lies within Error of that ratio. Because of ExecuteInEditMode, this also runs in the
 * editor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Script.Common
{
    [ExecuteInEditMode]
    public class ResolutionModify : MonoBehaviour
    {
        [Serializable]
        public class RateRangeHeightPair
        {
            public Vector2 RateRange;
            public int Height;
        }

        public List<RateRangeHeightPair> RateRangeHeightPairList;

        public Camera Camera;
        public float Error;

        public UIRoot UiRoot;

        protected void Awake()
        {
            var rate = Camera.aspect;
            // A negative Error would make the match window empty, so only its magnitude is used.
            Error = Mathf.Abs(Error);
            // Entries are checked in list order and every match assigns, so the last matching
            // entry wins. With no match, the height set in the scene is kept.
            foreach (var height in RateRangeHeightPairList.Select(rateRangeHeightPair => new { rateRangeHeightPair, rate = rateRangeHeightPair.RateRange.x / rateRangeHeightPair.RateRange.y }).Where(a => rate >= a.rate - Error && rate <= a.rate + Error).Select(a => a.rateRangeHeightPair))
                UiRoot.manualHeight = height.Height;
        }
    }
}
