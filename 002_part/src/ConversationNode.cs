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
		Hashtable hashtable = (Runtime.RuntimeServices.EqualityOperator(param, null) ? null : (param as Hashtable));
		switch (type)
		{
		case StoryNodeType.pveLevel:
		{
			long num = (Runtime.RuntimeServices.EqualityOperator(hashtable, null) ? 0 : fortress.Global.INT64(hashtable["Id"]));
			int num2 = (Runtime.RuntimeServices.EqualityOperator(hashtable, null) ? 0 : fortress.Global.INT32(hashtable["order"]));
			Conversation = Runtime.RuntimeServices.op_Addition(Runtime.RuntimeServices.op_Addition(Runtime.RuntimeServices.op_Addition("pve_narr.l_", num), "_info_"), num2);
			break;
		}
		case StoryNodeType.pveChapter:
		{
			int num3 = (Runtime.RuntimeServices.EqualityOperator(hashtable, null) ? 0 : fortress.Global.INT32(hashtable["Id"]));
			int num4 = (Runtime.RuntimeServices.EqualityOperator(hashtable, null) ? 0 : fortress.Global.INT32(hashtable["order"]));
			Conversation = Runtime.RuntimeServices.op_Addition(Runtime.RuntimeServices.op_Addition(Runtime.RuntimeServices.op_Addition("pve_narr.c_", num3), "_info_"), num4);
			break;
		}
		case StoryNodeType.periodChapter:
		{
			int num5 = fortress.Global.INT32(getString("dialogId"));
			Conversation = Runtime.RuntimeServices.op_Addition("PveTimePeriod.Dialog", num5);
			break;
		}
		case StoryNodeType.common:
			Conversation = getString("info");
			break;
		}
	}
}
