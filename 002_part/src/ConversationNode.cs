/*
 * Builds one dialog entry from a narrative record: the base merge loads the record, then the
 * avatar and speaker keys are read from it. The key of the conversation text depends on the node
 * type. Level and chapter nodes build it from Id and order in the parameter table, period chapters
 * from the record's dialogId, and common nodes use the record's info field.
 */
using System;
using System.Collections;
using Boo.Lang;
using Runtime = Boo.Lang.Runtime;

[Serializable]
public class ConversationNode : BaseVO
{
	public string AvatarImage;

	public string NPCName;

	public string Conversation;

	public bool HasNext;

	public override void mergeDataFrom(object src, StoryNodeType type, object param)
	{
		base.mergeDataFrom(src);
		AvatarImage = getString("icon");
		NPCName = getString("t");
		// If param is not a Hashtable this yields null, and every lookup below then falls back to
		// 0.
		Hashtable nodeParams = (Runtime.RuntimeServices.EqualityOperator(param, null) ? null : (param as Hashtable));
		switch (type)
		{
		case StoryNodeType.pveLevel:
		{
			long levelId = (Runtime.RuntimeServices.EqualityOperator(nodeParams, null) ? 0 : fortress.Global.INT64(nodeParams["Id"]));
			int levelOrder = (Runtime.RuntimeServices.EqualityOperator(nodeParams, null) ? 0 : fortress.Global.INT32(nodeParams["order"]));
			// Example: Id 5 and order 2 give "pve_narr.l_5_info_2". A type with no case below
			// leaves Conversation unset.
			Conversation = Runtime.RuntimeServices.op_Addition(Runtime.RuntimeServices.op_Addition(Runtime.RuntimeServices.op_Addition("pve_narr.l_", levelId), "_info_"), levelOrder);
			break;
		}
		case StoryNodeType.pveChapter:
		{
			int chapterId = (Runtime.RuntimeServices.EqualityOperator(nodeParams, null) ? 0 : fortress.Global.INT32(nodeParams["Id"]));
			int chapterOrder = (Runtime.RuntimeServices.EqualityOperator(nodeParams, null) ? 0 : fortress.Global.INT32(nodeParams["order"]));
			Conversation = Runtime.RuntimeServices.op_Addition(Runtime.RuntimeServices.op_Addition(Runtime.RuntimeServices.op_Addition("pve_narr.c_", chapterId), "_info_"), chapterOrder);
			break;
		}
		case StoryNodeType.periodChapter:
		{
			int dialogId = fortress.Global.INT32(getString("dialogId"));
			Conversation = Runtime.RuntimeServices.op_Addition("PveTimePeriod.Dialog", dialogId);
			break;
		}
		case StoryNodeType.common:
			Conversation = getString("info");
			break;
		}
	}
}
