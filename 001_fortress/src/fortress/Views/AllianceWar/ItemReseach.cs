/*
 * Shows one research entry: Init sets the icon sprite for the research id through
 * IconSpriteManager and writes the level as plain text.
 */
using fortress.Models.AllianceWar;
using UnityEngine;
using fortress.Views.Common;
namespace fortress.Views.AllianceWar
{
    public class ItemReseach : NGUIItem
    {
        public static string ResPath = "Prefabs/NGUI/AllianceWar/WarInfo/WarInfoPane/BaseStatus/ComingAttack/ItemResearch";
        public UISprite iconResearchSp;
        public UILabel researchLevLab;

       

        /// <summary>
        /// Items are reused from a cache, so every call overwrites both the icon and the level.
        /// </summary>
        public void Init(int researchId, int researchLev)
        {
            SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(iconResearchSp, TextureType.ICON_RESEARCH, researchId);
            researchLevLab.text = researchLev.ToString();

        }
    }
}
