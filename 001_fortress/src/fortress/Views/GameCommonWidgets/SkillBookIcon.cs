/*
 * Shows a skill-book item as an icon with a colored book border. Init sets the icon sprite from
 * the item's shop tile name. It then finds the book's rarity by scanning the knight skill table
 * for the entry whose skillBook equals the item id, and picks the border sprite from that rarity.
 */
using fortress.Views.CommonVO;
using UnityEngine;

namespace fortress.Views.GameCommonWidgets
{
    public class SkillBookIcon : MonoBehaviour
    {
        [SerializeField]
        private UISprite icon;

        [SerializeField]
        private UISprite bookBorder;

        public void Init(int itemId)
        {
            if (icon != null)
            {
                icon.enabled = true;

                // The sprite name is the shop tile name of the same item id that is later matched
                // against the skill table.
                SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(icon, TextureType.ICON_KNIGHTSKILL, this.GetIconName(itemId));
            }

            string borderName = "Book_";
            int rare = GetIconRare(itemId);
            // Rarity 1 to 4 adds a color suffix; for example, rare 3 gives "Book_Blue". Rarity 0
            // (no matching entry) or any other value leaves the bare "Book_" name.
            switch (rare)
            {
                case 1:
                    borderName += "White";
                    break;
                case 2:
                    borderName += "Green";
                    break;
                case 3:
                    borderName += "Blue";
                    break;
                case 4:
                    borderName += "Purple";
                    break;
            }

            // The border is set whether or not the icon slot is assigned.
            SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(bookBorder, TextureType.ICON_KNIGHTSKILL, borderName);
        }

        //Get icon rare
        private int GetIconRare(int itemID)
        {
            //Finding matched info from KnightSkillGDS
            var enumerator = KnightSkillGDS.Instance.GetDataEnumerator();
            // This is a linear scan, so the first entry whose skillBook equals the item id wins
            // and the cost grows with the table size.
            while (enumerator.MoveNext())
            {
                int skillBook = enumerator.Current.Value.skillBook;
                if (skillBook == itemID)
                {
                    return enumerator.Current.Value.rare;
                }
            }
            // No entry uses this item as its book, so Init keeps the border name without a color
            // suffix.
            return 0;
        }

        //Get icon name
        private static readonly string ICON_SPRITE_NAME = "i{0}";
        private string GetIconName(int itemId)
        {
            return ShopData.GetItemTileName(itemId);
        }
    }
}
