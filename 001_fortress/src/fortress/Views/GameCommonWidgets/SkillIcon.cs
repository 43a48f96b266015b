/*
 * Draws a knight-skill icon with a rarity-colored frame, an optional level badge and a grey locked
 * look. Init gets the icon sprite through the skill table's icon id and shows the level badge only
 * for positive levels. It then switches the icon, frame and border between normal and grey
 * rendering, depending on whether the skill can be unlocked. InitAsNull only hides the icon
 * sprite.
 */
using fortress.Views.CommonVO;
using UnityEngine;

namespace fortress.Views.GameCommonWidgets
{
    public class SkillIcon : MonoBehaviour
    {
        [SerializeField]
        private UISprite icon;

        [SerializeField]
        /// <summary>
        /// Normal border.
        /// </summary>
        private UITexture normalBorder;

        [SerializeField]
        /// <summary>
        /// The color of the frame.
        /// </summary>
        private UISprite colorFrame;

        [SerializeField]
        private UILabel level;

        public void Init(SkillInfoViewObject vo)
        {
            if (vo != null)
            {
                if (icon != null)
                {
                    icon.enabled = true;
                    SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(icon, TextureType.ICON_KNIGHTSKILL, GetIconName(vo));
                }
                // The badge's parent object is toggled, so its background hides along with the
                // number. A level of 0 or below, such as the -1 the skill library passes, hides
                // it.
                if (level != null)
                {
                    if (vo.skillLevel > 0)
                    {
                        NGUITools.SetActive(level.transform.parent.gameObject, true);
                        level.text = vo.skillLevel.ToString();
                    }
                    else
                    {
                        NGUITools.SetActive(level.transform.parent.gameObject, false);
                    }
                }

                // The rarity color is set first so the unlockable branch keeps it; the locked
                // branch overwrites it with white.
                colorFrame.color = Constant.GetRareColor(vo.skillRare);

                // Locked skills grey the icon, reset the frame tint to white and switch the border
                // to the grey shader. Unlockable skills restore both sprites and the standard
                // colored transparent shader, so a reused icon does not keep an earlier state.
                if (!vo.isCanUnlock)
                {
                    SingletonMonoBehaviour<IconSpriteManager>.Instance.GreySprite(icon);
                    colorFrame.color = Color.white;
                    normalBorder.shader = Shader.Find("Custom/GrayShader");
                }
                else
                {
                    SingletonMonoBehaviour<IconSpriteManager>.Instance.UnGreySprite(icon);
                    SingletonMonoBehaviour<IconSpriteManager>.Instance.UnGreySprite(colorFrame);
                    normalBorder.shader = Shader.Find("Unlit/Transparent Colored");
                }
            }
        }

        /// <summary>
        /// Only the icon sprite is hidden; the frame, border and level badge stay as they were.
        /// </summary>
        public void InitAsNull()
        {
            if (icon != null)
            {
                icon.enabled = false;
            }
        }

        private static readonly string ICON_SPRITE_NAME = "i{0}";
        private string GetIconName(SkillInfoViewObject vo)
        {
            // The skill id is first mapped to an icon id through the skill table, and that id's
            // shop tile name becomes the sprite name.
            int skillId = KnightSkillGDS.Instance.GetSkillIconID((int)vo.skillID);
            return ShopData.GetItemTileName(skillId);
        }
    }
}
