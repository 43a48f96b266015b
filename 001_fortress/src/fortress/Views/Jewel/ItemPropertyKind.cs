using UnityEngine;

namespace fortress.Views.Jewel {
    /// <summary>
    /// The figures shown beside a knight or an item, with the icon of each: experience level,
    /// attack, life, troop capacity and tactical lead, plus Perfect (a skill at its best) and Null
    /// (no figure).
    /// </summary>
    public class ItemPropertyKind {
        public enum PROPERTY_KIND {
            KIND_EXPLV = 0,
            KIND_ATTACK = 1,
            KIND_LIFE = 2,
            KIND_TROOPLIMIT = 3,
            KIND_PERFECT = 10,
            KIND_TACTICALLEAD = 11,
        }

        public const int Null = -1;
        public const int kKindExpLv = (int)PROPERTY_KIND.KIND_EXPLV;
        public const int kKindAttack = (int)PROPERTY_KIND.KIND_ATTACK;
        public const int kKindHP = (int)PROPERTY_KIND.KIND_LIFE;
        public const int kKindTroopCapacity = (int)PROPERTY_KIND.KIND_TROOPLIMIT;
        public const int Perfect = (int)PROPERTY_KIND.KIND_PERFECT;
        public const int kKindTacticalLead = (int)PROPERTY_KIND.KIND_TACTICALLEAD;

        /// <summary>
        /// The icon of a kind, from the gear textures; none for Null or an unknown kind.
        /// </summary>
        public static Texture2D GetTextureByKind(int kind) {
            string name = null;
            switch ((PROPERTY_KIND)kind) {
                case PROPERTY_KIND.KIND_EXPLV:
                    name = "nature_icon_level";
                    break;
                case PROPERTY_KIND.KIND_ATTACK:
                    name = "nature_icon_attack";
                    break;
                case PROPERTY_KIND.KIND_LIFE:
                    name = "nature_icon_blood";
                    break;
                case PROPERTY_KIND.KIND_TROOPLIMIT:
                    name = "nature_icon_lead";
                    break;
                case PROPERTY_KIND.KIND_TACTICALLEAD:
                    name = "nature_icon_tactical";
                    break;
                case PROPERTY_KIND.KIND_PERFECT:
                    name = "nature_icon_perfect";
                    break;
            }
            return name == null ? null : TextureMgrCS.instance().LoadTexture(name, TexturePath.GEAR);
        }

        public static Texture2D GetTextureByKind(PROPERTY_KIND kind) {
            return GetTextureByKind((int)kind);
        }
    }
}
