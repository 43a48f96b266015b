/*
 * Reads one narrative step: StepId comes from "id", and "type" gives the speaker side, where "p"
 * means player and any other value means NPC.
 */
using System;
using Boo.Lang;

[Serializable]
public class StoryNode : BaseVO
{
	[Serializable]
	public enum CharacterType
	{
		player = 0,
		NPC = 1
	}

	public int ChapterId;

	public int StepId;

	public int NextStepId;

	public CharacterType characterType;

	public UnityScript.Lang.Array Effects;

	public override void mergeDataFrom(object src)
	{
		base.mergeDataFrom(src);
		StepId = getInt("id");
		characterType = ((!(getString("type") == "p")) ? CharacterType.NPC : CharacterType.player);
	}
}
