/*
 * Builds display strings for an arm's attack, life and troop values. Each method takes the base
 * stat from GearManager for the arm's GDS id and star level, and the enhancement bonus from
 * GearGDS. GearManagerCommon.GetEnhanceEquValue combines them using the armed flag, the current
 * city order and the two hero names.
 */
using System;
using Boo.Lang;


[System.Serializable]
public class GearUiHelp
{
	public static String GetGearAttackValue (Arm arm,String knightName,String enhanciveHeroName)
	{
		// The base stat is handed over as a string, while the bonus stays an int.
		String val = GearManager.Instance ().GetArmAttack (arm.GDSID, arm.StarLevel).ToString ();
		int addVal = GearGDS.instance ().GetEnhanciveAttack (arm.GDSID);
		int cityOrder = GameMain.instance ().getCurCityOrder ();
		return fortress.GearManagerCommon.GetEnhanceEquValue (val, addVal, arm.IsArmed, cityOrder, knightName,enhanciveHeroName);
	}

	public static String GetGearLifeValue (Arm arm,String knightName,String enhanciveHeroName)
	{
		String val = GearManager.Instance ().GetArmLife (arm.GDSID, arm.StarLevel).ToString ();
		int addVal = GearGDS.instance ().GetEnhanciveLife (arm.GDSID);
		int cityOrder = GameMain.instance ().getCurCityOrder ();
		return fortress.GearManagerCommon.GetEnhanceEquValue (val, addVal, arm.IsArmed, cityOrder, knightName,enhanciveHeroName);
	}

	public static String GetGearTroopValue (Arm arm,String knightName,String enhanciveHeroName)
	{
		String val = GearManager.Instance ().GetArmTroop (arm.GDSID, arm.StarLevel).ToString ();
		int addVal = GearGDS.instance ().GetEnhanciveTroop (arm.GDSID);
		int cityOrder = GameMain.instance ().getCurCityOrder ();
		return fortress.GearManagerCommon.GetEnhanceEquValue (val, addVal, arm.IsArmed, cityOrder, knightName,enhanciveHeroName);	
	}
}
