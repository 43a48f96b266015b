/*
 * Mount icon that looks up the mount's data by id and level. It sets the sprite from that data's
 * icon name, or a default sprite when nothing matches, then toggles the equipped and cannot-equip
 * overlays.
 */
namespace fortress.Views.Mount
{
    using fortress.Models.Mount;
    using UnityEngine;

    public class IconMount : MonoBehaviour
    {
        [SerializeField] private UISprite iconSp;


        [SerializeField] private UITexture equipedTex;

        [SerializeField] private UITexture cantEquipTex;

        public bool IsEquiped
        {
            set
            {
                // Enables or disables only the texture component; its GameObject stays as it is.
                equipedTex.enabled = value;
            }
        }

        public bool CantEquip
        {
            set
            {
                cantEquipTex.enabled = value;
            }
        }

        public void Init(int mountId, int level, bool cantEquip, bool isEquiped)
        {

            MountGDS.ItemMountGDS mount = MountGDS.Instance.GetMountGDS(mountId, level);
            if (mount != null)
            {
                SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(iconSp, TextureType.ICON_MOUNT, mount.iconPic);
            }
            else
            {
                // Falls back to the default sprite when no mount data matches the id and level.
                SingletonMonoBehaviour<IconSpriteManager>.Instance.SetIconSprite(iconSp, "icon_default");
            }


            // The overlays are set after the sprite, whether or not mount data was found.
            IsEquiped = isEquiped;
            CantEquip = cantEquip;
        }
    }
}
