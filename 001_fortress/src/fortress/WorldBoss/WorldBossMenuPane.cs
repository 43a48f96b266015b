/*
 * A menu pane that sets the localized world boss title and hands its work to a
 * WorldBossController. On Init it gives the menu head to the controller. It passes init data on to
 * the controller and opens the score window for a given score.
 */
using UnityEngine;
using fortress.WorldBoss;
using fortress.WorldBoss.VO;

namespace fortress.WorldBoss
{
    public class WorldBossMenuPane : fortress.Views.Common.NGUIMenuPane
    {
        public WorldBossController myController;
        public override void Init()
        {
            base.Init();
            InitMenuHeadInfo(Data.getArString("WorldBoss.PageTitle"));
            // The head is handed over only when a controller is assigned and the pane has a menu
            // head.
            if (myController != null && haveMenuHead)
            {
                myController.SetMenuHead(GetMenuHead());
            }
        }
        protected override void OnInitWithData(object obj)
        {
            myController.InitWithObject(obj);
        }
        public void TestPveAttack()
        {
            Debug.Log("bye having time");
        }

        public void OpenScoreMenu(long score)
        {
            myController.OpenWorldBossScoreWindow(score);
        }

        public WorldBossController GetController()
        {
            return myController;
        }
    }

}
