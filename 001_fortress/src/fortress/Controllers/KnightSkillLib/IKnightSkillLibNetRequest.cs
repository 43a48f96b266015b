/*
 * Declares the knight skill library requests, loading the library and unlocking a skill type at a
 * point cost, each answered through its own typed callback.
 */
using System;
using fortress.DataClasses.KnightSkillLib;

namespace fortress.Controllers.KnightSkillLib
{
    public interface IKnightSkillLibNetRequest
    {
        void ReqKnightSkillLibraryData(Action<KNSkillLibNetReqData> callBack);

        void ReqUnlocknightSkill(int skillType, int costPoint, 
            Action<KNSkillUnlockNetReqData> callBack);
    }
}
