/*
 * View callbacks for the knight skill library: one for the library info and one carrying the
 * unlock reply data.
 */
using fortress.DataClasses.KnightSkillLib;

namespace fortress.Views
{
    public interface IKnightSkillLibView
    {
        void OnReqKnightSkillLibraryInfo();
        void OnReqUnlockKnightSkill(KNSkillUnlockNetReqData data);
    }
}
