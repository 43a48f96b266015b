/*
 * Describes one jewel type as read from JSON through JsonFx name mapping, and turns its five
 * per-gear effect strings into JewelEffect objects on demand. JewelGDS calls BuildEffects and sets
 * upgradeResult after loading; effects is null until BuildEffects runs.
 */
using JsonFx.Json;
using System;

namespace fortress.Models.Jewel
{
	[Serializable]
	[JsonName("JewelData")]
	public class JewelData
	{
		[JsonName("itemId")]
		public int id;

		[JsonName("icon")]
		public String icon;

		[JsonName("typeId")]
		public int category;

		[JsonName("level")]
		public int level;

		[JsonName("might")]
		public int might;

		[JsonName("combine_cnt")]
		public int upgradeReqCount;

		[JsonName("rune_cnt")]
		public int removeRunesCount;

		[JsonName("remove_gem")]
		public int removeMithrilCount;

		/// <summary>
		/// JewelGDS sets this to the same category's next level; it stays null when none exists.
		/// </summary>
		public JewelData upgradeResult {
			get {
				return _upgradeResult;
			}
			set {
				_upgradeResult=value;
			}
		}

		public JewelEffect[] effects {
			get {
				return _effects;
			}
		}

		[Obsolete]
		[JsonName("e1")]
		public String effectWeapon;

		[Obsolete]
		[JsonName("e2")]
		public String effectCloak;

		[Obsolete]
		[JsonName("e3")]
		public String effectAmulet;

		[Obsolete]
		[JsonName("e4")]
		public String effectShield;

		[Obsolete]
		[JsonName("e5")]
		public String effectRing;

		static char effectDelimiter='_';

		JewelEffect[] _effects;

		JewelData _upgradeResult;

		public void BuildEffects()
		{
			// Builds only once; the array has one slot per GearType name, indexed by the enum's
			// integer value, so each GearType value must lie below that count.
			if (_effects == null) {
				_effects=new JewelEffect[Enum.GetNames(typeof(Constant.GearType)).Length];
				_effects[(int)Constant.GearType.Weapon]=CreateJewelEffect(Constant.GearType.Weapon, effectWeapon);
				_effects[(int)Constant.GearType.Shield]=CreateJewelEffect(Constant.GearType.Shield, effectShield);
				_effects[(int)Constant.GearType.Cloak]=CreateJewelEffect(Constant.GearType.Cloak, effectCloak);
				_effects[(int)Constant.GearType.Ring]=CreateJewelEffect(Constant.GearType.Ring, effectRing);
				_effects[(int)Constant.GearType.Amulet]=CreateJewelEffect(Constant.GearType.Amulet, effectAmulet);
			}
		}

		JewelEffect CreateJewelEffect(Constant.GearType type, string value)
		{
			var ret=new JewelEffect();
			ret.targetType=type;
			try {
				// Expects "effectType_value", e.g. "3_150" gives effectType 3 and value 150; a
				// null string, a missing part or non-numeric text makes the slot null instead of
				// throwing.
				var values=value.Split(new Char[] { effectDelimiter });
				ret.effectType=Convert.ToInt32(values[0]);
				ret.value=Convert.ToInt32(values[1]);
			} catch (Exception) {
				return null;
			}
			return ret;
		}
	}

	[Serializable]
	public class JewelEffect
	{
		public Constant.GearType targetType;

		public int effectType;

		public int value;
	}
}
