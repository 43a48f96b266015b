/*
 * Answers knight-skill library requests locally and synchronously. The library reports skills 1
 * and 5 unlocked and a point pool starting at 10000, and every unlock reply reports success.
 */
using System;

using fortress.DataClasses.KnightSkillLib;

namespace fortress.Controllers.KnightSkillLib
{
    public class KnightSkillFakeNetRequest : IKnightSkillLibNetRequest
    {   
        private int mTotalPoint = 10000;

        public void ReqKnightSkillLibraryData(Action<KNSkillLibNetReqData> callBack)
        {   
            KNSkillLibNetReqData data = new KNSkillLibNetReqData();
            data.unlockSkills = new int[] { 1, 5 };
            data.totalPoint = mTotalPoint;
            
            if (callBack != null) { callBack.Invoke(data); }
        }

        public void ReqUnlocknightSkill(int SKType, int cPoint, Action<KNSkillUnlockNetReqData> callBack)
        {
            // Example: a pool of 10000 with a cost of 300 leaves 9700, both in this reply and for
            // later calls.
            mTotalPoint -= cPoint;

            KNSkillUnlockNetReqData data = new KNSkillUnlockNetReqData();
            data.skillType = SKType;
            data.isUnlock = true;
            data.unlockPoint = cPoint;
            data.totalPoint = mTotalPoint;

            if (callBack != null) { callBack.Invoke(data); }
        }
    }
}
