/*
 * Fills a reward detail panel for one rank with an alliance reward grid and a personal reward
 * grid, each rebuilt from an item reward array, then lays them out over the next two frames.
 * InitReward writes the heading, collapses the background and rebuilds both grids. Show starts
 * ResetLayout through CoHelper, which repositions the grids and then the table, re-applies the
 * background anchors, resizes the drag collider and resets the scroll list. ResetLayout waits a
 * frame before touching the grids, so InitReward can be called just before or just after Show in
 * the same frame.
 */
using UnityEngine;
using System.Collections;
using fortress;
using System.Collections.Generic;
using fortress.Models.AllianceWar;
using fortress.Controllers.AllianceWar;
using fortress.Views.Common;

namespace fortress.Views.AllianceWar
{
    /// <summary>
    /// 军团
    /// </summary>
   public class AllianceRankRewardPane : AllianceWarPaneBase
    {
        #region UI components
        public NGUIScrollViewExt scrollList;
        public UITable uiTable;
        public NGUITextureButton closeBtn;
        public UILabel awardDescLab;
        public UIGrid alliBonusGrid;
        public Transform alliBonusGridTf;
        public UIGrid personalGrid;
        public Transform personalGridTf;
        public BoxCollider contentCollider;
        public UITexture alliBonusBg;
        #endregion

        private void Awake()
        {
            // Assigning a fresh list replaces any handlers the close button had, so a click only
            // hides this pane.
            closeBtn.onClick = new List<EventDelegate>() { 
                new EventDelegate(Hide) 
            };
        }

       public void InitReward(int rank, AlliWarDataClass.AlliRankAwardData data)
       {
           awardDescLab.text = string.Format("Rank {0} will receive the following items:", rank);
           // Collapses the background to 2 units; ResetLayout later re-applies its anchors once
           // the content has been laid out.
           alliBonusBg.height = 2;
          InitAlliReward(data.alliReward);
          InitPersonReward(data.personalReward);                     
        }

        void InitAlliReward(AlliWarDataClass.ItemRewardData[] data)
        {

              // A null array returns before clearing, so the rows from a previously shown rank
              // stay in place.
              if (data == null)
            {
                return;
            }
            for (int i = alliBonusGridTf.childCount - 1; i >= 0; i--)
            {
                Transform tf = alliBonusGridTf.GetChild(i);
                // Object.Destroy only takes effect at the end of the frame, so the row is detached
                // and deactivated first, which drops it from the grid's children at once.
                tf.parent = null;
                NGUITools.SetActive(tf.gameObject, false);
                Object.Destroy(tf.gameObject);
            }
            foreach (AlliWarDataClass.ItemRewardData rewardData in data)
            {
                ItemAlliRankAwardLong item = NGUIItem.CreateNGUIItem(alliBonusGridTf,
                    ItemAlliRankAwardLong.ResPath) as ItemAlliRankAwardLong;
                item.Init(rewardData);
                NGUITools.SetActive(item.gameObject, true);
            }
        }

        void InitPersonReward(AlliWarDataClass.ItemRewardData[] data)
       {
             if (data == null)
            {
                return;
            }
            for (int i = personalGridTf.childCount - 1; i >= 0; i--)
            {
                Transform tf = personalGridTf.GetChild(i);
                tf.parent = null;
                NGUITools.SetActive(tf.gameObject, false);
                Object.Destroy(tf.gameObject);
            }
           // A single personal reward gets the wide row with its description, and two or more use
           // short tiles. An empty array takes the else branch and leaves the grid empty.
           if (data.Length == 1)
           {
               ItemAlliRankAwardLong item = NGUIItem.CreateNGUIItem(personalGridTf,
                   ItemAlliRankAwardLong.ResPath) as ItemAlliRankAwardLong;
               item.Init(data[0]);
               NGUITools.SetActive(item.gameObject, true);
           }
           else
           {
               foreach (AlliWarDataClass.ItemRewardData rewardData in data)
               {
                   ItemAlliRankRewardShort item = NGUIItem.CreateNGUIItem(personalGridTf,
                       ItemAlliRankRewardShort.ResPath) as ItemAlliRankRewardShort;
                   item.Init(rewardData);
                   NGUITools.SetActive(item.gameObject, true);
               }
           }
        }

        void ResizeAlliBonusBg()
        {
            // Zeroing both offsets makes the background's top and bottom sit exactly on their
            // anchor targets when the anchors are recomputed.
            alliBonusBg.topAnchor.absolute = 0;
            alliBonusBg.bottomAnchor.absolute = 0;
            alliBonusBg.ResetAndUpdateAnchors();
        }

        void ResizeCollider()
        {
            // Measures the height of everything under the table, after ResetLayout has
            // repositioned it.
            float height =
                NGUIMath.CalculateRelativeWidgetBounds(uiTable.transform, false).size.y;

            Vector3 curPos = contentCollider.center;
            // Moves the center down by half the change in height so the top edge stays fixed. For
            // example, a collider 100 high growing to 300 moves its center down by 100, and the
            // top stays at the old center plus 50.
            curPos.y -= (height - contentCollider.size.y) / 2;
            contentCollider.center = curPos;
            // The width is fixed at 622, and only the height follows the content.
            contentCollider.size = new Vector3(622f, height, 1);
        }

       public override void Show()
       {
           base.Show();
           CoHelper.Instance.StartCo(ResetLayout());
        }

        IEnumerator ResetLayout()
        {
            // Waits one frame so rows created by InitReward in the same frame exist before the
            // grids reposition.
            yield return null;
            // Stops if the grid reference is null or its object has been destroyed by now.
            if (alliBonusGrid == null)
            {
                yield break;
            }
            alliBonusGrid.Reposition();
            personalGrid.Reposition();
            // A second frame lets the grid positions settle before the table stacks the sections.
            yield return null;
            if (uiTable == null)
            {
                yield break;
            }
            uiTable.Reposition();
            ResizeAlliBonusBg();
            ResizeCollider();
            scrollList.ResetPosition();
        }
    }
}
