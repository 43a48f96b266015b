using System;
using System.Collections.Generic;
using JasonReflection;

/// <summary>
/// The items and gears of a tutorial's "FakeDatas" or "Rewards" (NewFteConstants.RewardsKey), and
/// the placeholder gear a tutorial step lends the player.
/// </summary>
[Serializable]
public class NewFteRewards
{
	[Serializable]
	public class ItemData
	{
		[JasonData(NewFteConstants.RewardsKey.ItemId)]
		public int itemId;
		[JasonData(NewFteConstants.RewardsKey.ItemCount)]
		public int itemCount;
	}

	[Serializable]
	public class GearData
	{
		[JasonData(NewFteConstants.RewardsKey.GearId)]
		public int gearId;
		[JasonData(NewFteConstants.RewardsKey.GearStarLevel)]
		public int starLevel;
		[JasonData(NewFteConstants.RewardsKey.GearSkillLevel)]
		public int skillLevel;
	}

	[JasonData(NewFteConstants.RewardsKey.Items)]
	public List<ItemData> items = new List<ItemData>();
	[JasonData(NewFteConstants.RewardsKey.Gears)]
	public List<GearData> gears = new List<GearData>();

	/// <summary>
	/// Null where the data has no such part.
	/// </summary>
	public static NewFteRewards BuildFromJson(HashObject jsonData)
	{
		if (jsonData == null)
			return null;
		NewFteRewards rewards = new NewFteRewards();
		JasonConvertHelper.ParseToObjectOnce(rewards, jsonData);
		return rewards;
	}

	/// <summary>
	/// A gear of the table's kind with the given star and skill level; its negative PlayerID marks
	/// it as a placeholder that belongs to no player.
	/// </summary>
	public static Arm FakeGearArm(GearData data)
	{
		Arm arm = GearDataFactory.CreateArm(data.gearId);
		arm.PlayerID = -data.gearId;
		arm.StarLevel = data.starLevel;
		if (data.skillLevel > 0)
			arm.SkillLevel = data.skillLevel;
		return arm;
	}
}
