/*
 * One line in a skill's unlock-condition list. It toggles the background, loads a satisfied or
 * unsatisfied icon texture, and writes a description built from the condition's required values.
 */
using System;
using fortress.DataClasses.KnightSkillLib;
using fortress.Views.Common;
using UnityEngine;

namespace fortress.Views.KnightSkillLib
{
    public class ItemUnlockCondition : NGUIItem 
    {
        public static readonly string ResPath = "Prefabs/NGUI/KnightSkillLib/ItemUnlockCondition";

        [SerializeField]
        private UITexture isSatisfiedTex;

        [SerializeField]
        private UITexture backgroundTex;

        [SerializeField]
        private UILabel descLab;

        public void Init(KNSkillUnlockCondition condition, bool haveBackground)
        {
            backgroundTex.enabled = haveBackground;

            isSatisfiedTex.mainTexture = TextureMgrCS.instance().LoadTexture("Textures/UI/icon/" + (condition.isSatisfy ? "icon_satisfactory" : "icon_unsatisfactory")) as Texture;

            switch (condition.type)
            {
                case UnlockConditionType.KNSkill://骑士技能
                    // reqValue[0] is the required skill type, looked up with the same name key as
                    // the skill library titles.
                    descLab.text = NGUIMediator.GetLocalizedString("KSkill.SkillName_" + condition.reqValue[0]);
                    break;
                case UnlockConditionType.Technology:
                    // reqValue[0] picks the tech name key and reqValue[1] is the level. For
                    // example, {12, 3} gives the techName.t12 text, a space, then the Common.Lv
                    // text directly followed by 3.
                    descLab.text = String.Format("{0} {1}{2}", NGUIMediator.GetLocalizedString("techName.t" + condition.reqValue[0]), NGUIMediator.GetLocalizedString("Common.Lv"), condition.reqValue[1]);
                    break;
                default:
                    // Any other condition type shows an empty description.
                    descLab.text = String.Empty;
                    break;
            }
        }
    }
}
