/*
 * Displays one merge plan in a scroll list: its source and target world names and a countdown to
 * the merge start. OnDataChanged reads the MergeWorldGroup from itemData, fills the labels and
 * stores the start time. Update rewrites the countdown every frame from that stored time, and
 * OnClick passes the group to onClicked.
 */
namespace fortress.WorldMerge
{
    using System;
    using UnityEngine;
    using fortress.Views.Common;

    public class MergePlanListItem : NGUIScrollViewItem {

        [SerializeField] private UIButtonColor buttonSelect;

        [SerializeField] private UILabel labelStartTime;
        [SerializeField] private UILabel labelStartsIn;
        [SerializeField] private UILabel labelTargetWorld;
        [SerializeField] private UILabel labelTargetWorldName;
        [SerializeField] private UILabel labelSourceWorld;
        [SerializeField] private UILabel labelSourceWorldName;

        private long startTime;

        public Action<MergeWorldGroup> onClicked { get; set; }

        protected override void OnDataChanged() {

            MergeWorldGroup mergeWorldGroup = itemData as MergeWorldGroup;
            if (mergeWorldGroup != null) {
                if(mergeWorldGroup.sourceWorld != null) {
                    labelSourceWorldName.text = mergeWorldGroup.sourceWorld.worldName;
                } else {
                    // When no source world has been chosen yet, a localized placeholder text is
                    // shown instead of a name.
                    labelSourceWorldName.text = Data.getArString("ServerMerge.None");
                }
                labelTargetWorldName.text = mergeWorldGroup.targetWorld.worldName;
                string fillInForTargetWorld = "[00ff00]" + mergeWorldGroup.targetWorld.worldName + "[-]";
                // The target name is wrapped in green color markup and passed as the parameter of
                // the label's localized text.
                NGUILocalize.TrySetLocalizeParameters(labelTargetWorld, new string[] { fillInForTargetWorld });
                startTime = mergeWorldGroup.mergeStartTime;
            }

            // While the manager reports the after-merge status, both timing labels are hidden.
            if (WorldMergeMan.GetInstance().ForceRedirect) {
                labelStartTime.gameObject.SetActive(false);
                labelStartsIn.gameObject.SetActive(false);
            }
        }

        public override int CompareTo(NGUIScrollViewItem other) {
            // Every item compares equal, so this item imposes no ordering of its own.
            return 0;
        }

        public void Update() {
            long secondsLeft = startTime - GameMainCS.unixtime();
            // Negative remaining time is clamped to 0, so the countdown stops at zero after the
            // start.
            labelStartTime.text = Global.timeFormatStr(secondsLeft > 0 ? secondsLeft : 0);
        }

        public void OnClick() {
            if (onClicked != null) {
                onClicked(itemData as MergeWorldGroup);
            }
        }
    }
}
