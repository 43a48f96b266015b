/*
 * Plays a sequence of narrative steps as alternating dialog boxes. OnPush stores the step records
 * in m_data under "step"+id, sorts the ids numerically and creates the first step's DialogItem as
 * NextDialog. Update waits for NextDialog to settle, promotes it to CurDialog, starts typing,
 * loads the following step and creates that step's dialog in advance. A "next_con" from the
 * current dialog picks a transition: replace the text in place, fade out the same side, or swap
 * sides. The story ends when the ids run out or on skip, which destroys every dialog and pops the
 * menu.
 */
using System;
using System.Collections;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;
using Runtime = Boo.Lang.Runtime;

[Serializable]
public class StoryMenu : Menu
{
	[Serializable]
	public enum AnimState
	{
		NPCIn = 0,
		NPCOut = 1,
		CharacterIn = 2,
		CharacterOut = 3,
		UpdateText = 4,
		FadeOut = 5,
		Normal = 6
	}

	[Serializable]
	public enum SpeakTurn
	{
		Character = 0,
		NPC = 1
	}

	public Button skipBtn;

	public SimpleLabel BG;

	public Label newBG;

	public DialogItem NPCDialog;

	public DialogItem CharactorDialog;

	/// <summary>
	/// CurDialog is the box currently typing, OtherSideDialog is the previous speaker drawn under
	/// the mask, OutDialog is the box leaving, and NextDialog is the box created in advance for the
	/// next step.
	/// </summary>
	private DialogItem CurDialog;

	private DialogItem OtherSideDialog;

	private DialogItem OutDialog;

	private DialogItem NextDialog;

	private int _CurStepId;

	private int _NextStepId;

	private bool ifTheEnd;

	private int endStepId;

	private StoryNode _CurStoryNode;

	private StoryNode _NextStoryNode;

	private ConversationNode _CurConverNode;

	private ConversationNode _NextConverNode;

	private SpeakTurn _CurSpeakTurn;

	private SpeakTurn _LastSpeakTurn;

	private HashObject m_data;

	private UnityScript.Lang.Array m_StepIdList;

	private int nextIndex;

	private AnimState m_state;

	private Vector2 m_CurPos = Vector2.zero;

	private Vector2 m_DesirePos = Vector2.zero;

	private Vector2 m_EndPos = Vector2.zero;

	private StoryNodeType m_nodeType;

	private Hashtable nodeParam;

	private Vector2 m_OutEndPos = Vector2.zero;

	/// <summary>
	/// True only between a promotion in updateDialogs and the next "next_con"; while it is false
	/// handleNextStep ignores notifications, so clicks during an animation do not skip steps.
	/// </summary>
	private bool mutexOnNextStep;

	public ICallable nodeEndFunction;

	public override void Init()
	{
		mutexOnNextStep = false;
		m_nodeType = StoryNodeType.common;
		m_StepIdList = new UnityScript.Lang.Array();
		nodeParam = new Hashtable();
		_CurConverNode = new ConversationNode();
		if (BG.mystyle.normal.background == null)
		{
			BG.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/square_black");
		}
		CurDialog = null;
		OtherSideDialog = null;
		OutDialog = null;
		NextDialog = null;
		// Random.Range(0, 2) returns 0 or 1, so each speak turn is picked with even odds; the turn
		// is only copied to _LastSpeakTurn afterwards.
		int speakTurn = ((UnityEngine.Random.Range(0, 2) >= 1) ? 2 : 1);
		switch (speakTurn)
		{
		case 1:
			_CurSpeakTurn = SpeakTurn.Character;
			break;
		case 2:
			_CurSpeakTurn = SpeakTurn.NPC;
			break;
		}
		nodeEndFunction = null;
		skipBtn.OnClick = new Action(skipCurChapter);
	}

	public override void OnPush(object param)
	{
		base.OnPush(param);
		if (!Runtime.RuntimeServices.EqualityOperator(nodeParam, null))
		{
			nodeParam.Clear();
		}
		else
		{
			nodeParam = new Hashtable();
		}
		HashObject hashObject = param as HashObject;
		if (!Runtime.RuntimeServices.EqualityOperator(hashObject["endFunc"], null))
		{
			// The callback sits under a nested "endFunc" key inside the "endFunc" entry, and
			// TheEnd calls it.
			nodeEndFunction = (ICallable)Runtime.RuntimeServices.Coerce(hashObject["endFunc"]["endFunc"].Value, typeof(ICallable));
		}
		if (!Runtime.RuntimeServices.EqualityOperator(hashObject["NodeType"], null))
		{
			m_nodeType = (StoryNodeType)hashObject["NodeType"]["NodeType"].Value;
		}
		if (!Runtime.RuntimeServices.EqualityOperator(hashObject["param"], null))
		{
			nodeParam = hashObject["param"].Table;
		}
		m_data = new HashObject();
		HashObject narratives = hashObject["narratives"];
		((CollectionBase)m_StepIdList).Clear();
		HashObject narrative = null;
		UnityScript.Lang.Array narrativeList = (UnityScript.Lang.Array)(object[])fortress.Global.GetObjectValues(narratives);
		int index;
		// With no narratives TheEnd runs, and the empty step list then makes the method return
		// early.
		if (narrativeList.length == 0)
		{
			TheEnd();
		}
		for (index = 0; index < narrativeList.length; index++)
		{
			narrative = narrativeList[index] as HashObject;
			m_StepIdList.Add(narrative["id"].Value.ToString());
			m_data[Runtime.RuntimeServices.op_Addition("step", narrative["id"].Value.ToString())] = narrative;
		}
		if (m_StepIdList.length < 1)
		{
			return;
		}
		// compareStepId sorts the ids as numbers, so 3, 1, 10 become 1, 3, 10, and endStepId is
		// 10.
		m_StepIdList.Sort(compareStepId);
		endStepId = fortress.Global.INT32(m_StepIdList[m_StepIdList.length - 1]);
		// nextIndex points at the id after the step being built. The last step gets NextStepId
		// endStepId+1, which handleNextStep and getNextNode treat as the end.
		nextIndex = 1;
		_CurStoryNode = new StoryNode();
		_CurStoryNode.mergeDataFrom(m_data[Runtime.RuntimeServices.op_Addition("step", (m_StepIdList[0] as string))]);
		if (m_StepIdList.length > nextIndex)
		{
			_CurStoryNode.NextStepId = fortress.Global.INT32(m_StepIdList[nextIndex]);
		}
		else
		{
			_CurStoryNode.NextStepId = endStepId + 1;
		}
		nextIndex++;
		_CurConverNode = new ConversationNode();
		switch (m_nodeType)
		{
		case StoryNodeType.pveLevel:
		case StoryNodeType.pveChapter:
			// The step id is passed as "order" so the conversation key names this step; common
			// nodes pass no table, and other types keep the table as it is.
			nodeParam.Add("order", fortress.Global.INT32(m_StepIdList[0]));
			break;
		case StoryNodeType.common:
			nodeParam = null;
			break;
		}
		_CurConverNode.mergeDataFrom(m_data[Runtime.RuntimeServices.op_Addition("step", (m_StepIdList[0] as string))], m_nodeType, nodeParam);
		// Current and next start as the same first step, so the first promotion in updateDialogs
		// shows that step.
		_NextStoryNode = _CurStoryNode;
		_NextConverNode = _CurConverNode;
		createNewDialog();
		// The first dialog always slides in rightwards (CharacterIn maps to inToRight) whatever
		// its character type; resetEndPos still takes the end y from the type.
		m_state = AnimState.CharacterIn;
		NextDialog.SetDisable(false);
		resetEndPos();
	}

	public override void DrawItem()
	{
		// Draw order: the other side's box first, then the half-transparent mask over it, then the
		// leaving, current and next boxes on top.
		if (OtherSideDialog != null)
		{
			OtherSideDialog.Draw();
		}
		DrawMask();
		if (OutDialog != null)
		{
			OutDialog.Draw();
		}
		if ((bool)CurDialog)
		{
			CurDialog.Draw();
		}
		if ((bool)NextDialog)
		{
			NextDialog.Draw();
		}
	}

	public override void handleNotification(string type, object body)
	{
		switch (type)
		{
		case "next_con":
			handleNextStep();
			break;
		case "res loaded":
		{
			// Every dialog whose pending OTA resource matches the loaded name reloads its avatar.
			string @string = fortress.Global.GetString(body);
			if (OutDialog != null && OutDialog.resName == @string)
			{
				OutDialog.loadOTACallback();
			}
			if (CurDialog != null && CurDialog.resName == @string)
			{
				CurDialog.loadOTACallback();
			}
			if (NextDialog != null && NextDialog.resName == @string)
			{
				NextDialog.loadOTACallback();
			}
			break;
		}
		}
	}

	private void handleNextStep()
	{
		if (!mutexOnNextStep)
		{
			return;
		}
		if (Runtime.RuntimeServices.EqualityOperator(_CurStoryNode, null) || Runtime.RuntimeServices.EqualityOperator(_NextConverNode, null))
		{
			TheEnd();
			return;
		}
		// A NextStepId above endStepId means the step on screen was the last one.
		if (_CurStoryNode.NextStepId <= endStepId)
		{
			// For the same speaker name, the next box snaps into place and the current box becomes
			// OutDialog, which is removed once the next box reports normal.
			if (_NextConverNode.NPCName == _CurConverNode.NPCName)
			{
				m_state = AnimState.UpdateText;
				OutDialog = CurDialog;
				resetEndPos();
				if (NextDialog == null)
				{
					TheEnd();
				}
				NextDialog.setUpdateState(DialogItem.UpdateState.inImmediate);
			}
			else if (_NextStoryNode.characterType == _CurStoryNode.characterType)
			{
				OutDialog = CurDialog;
				m_state = AnimState.FadeOut;
				if (OutDialog == null)
				{
					TheEnd();
				}
				OutDialog.setUpdateState(DialogItem.UpdateState.fadeOut);
			}
			else
			{
				// For a side change, the box on the other side leaves. If that box already belongs
				// to the next speaker, the next box just appears; otherwise it fades out, or the
				// next box slides in at once when the other side is empty. The current box then
				// becomes the other side with its buttons hidden.
				if (OtherSideDialog != null)
				{
					OutDialog = OtherSideDialog;
				}
				if (OtherSideDialog != null && OtherSideDialog.getData().NPCName == NextDialog.getData().NPCName)
				{
					m_state = AnimState.UpdateText;
					resetEndPos();
					if (NextDialog == null)
					{
						TheEnd();
					}
					NextDialog.setUpdateState(DialogItem.UpdateState.inImmediate);
				}
				else if ((bool)OutDialog)
				{
					m_state = AnimState.FadeOut;
					OutDialog.setUpdateState(DialogItem.UpdateState.fadeOut);
				}
				else
				{
					resetINOutState(_NextStoryNode.characterType);
					resetEndPos();
				}
				OtherSideDialog = CurDialog;
				if (OtherSideDialog != null)
				{
					OtherSideDialog.SetDisable(false);
				}
			}
			// The mutex stays closed until updateDialogs promotes NextDialog.
			CurDialog = null;
			mutexOnNextStep = false;
		}
		else
		{
			TheEnd();
		}
	}

	private void TheEnd()
	{
		// The dialogs are destroyed and the menu popped before the end callback runs.
		skipCurChapter();
		if (nodeEndFunction != null)
		{
			nodeEndFunction.Call(new object[0]);
		}
	}

	private void resetINOutState(StoryNode.CharacterType type)
	{
		if (type == StoryNode.CharacterType.player)
		{
			m_state = AnimState.CharacterIn;
		}
		else
		{
			m_state = AnimState.NPCIn;
		}
	}

	private void resetEndPos()
	{
		// Player boxes end at y 13.7 and NPC boxes at y 20, both at x 0. The slide direction
		// follows m_state, so callers set m_state first.
		if (_NextStoryNode.characterType == StoryNode.CharacterType.player)
		{
			m_EndPos = new Vector2(0f, 13.7f);
		}
		else
		{
			m_EndPos = new Vector2(0f, 20f);
		}
		if (m_state == AnimState.CharacterIn)
		{
			NextDialog.setUpdateState(DialogItem.UpdateState.inToRight);
		}
		else if (m_state == AnimState.NPCIn)
		{
			NextDialog.setUpdateState(DialogItem.UpdateState.inToLeft);
		}
		NextDialog.setEndPos(m_EndPos);
	}

	public override void DrawMask()
	{
		Color color = GUI.color;
		GUI.color = new Color(0f, 0f, 0f, 0.5f);
		newBG.Draw();
		GUI.color = color;
	}

	public override void Update()
	{
		if ((bool)CurDialog)
		{
			CurDialog.Update();
		}
		if (m_state != AnimState.Normal)
		{
			switch (m_state)
			{
			case AnimState.UpdateText:
				// UpdateText and the slide-in states wait for NextDialog to settle in normal
				// before the swap. FadeOut waits for OutDialog to finish leaving, then starts the
				// slide-in, which changes m_state.
				if (NextDialog.getUpdateState() == DialogItem.UpdateState.normal)
				{
					updateOutDialog();
					updateDialogs();
				}
				break;
			case AnimState.FadeOut:
				if (OutDialog.getUpdateState() == DialogItem.UpdateState.outImmediate)
				{
					resetINOutState(_NextStoryNode.characterType);
					resetEndPos();
				}
				break;
			default:
				if (NextDialog.getUpdateState() == DialogItem.UpdateState.normal)
				{
					updateOutDialog();
					updateDialogs();
				}
				break;
			}
		}
	}

	private void updateOutDialog()
	{
		if (OutDialog != null)
		{
			// Sets outImmediate before destroying the object, then clears the reference so the box
			// is neither drawn nor destroyed again.
			OutDialog.setUpdateState(DialogItem.UpdateState.outImmediate);
			UnityEngine.Object.Destroy(OutDialog.gameObject);
			OutDialog = null;
		}
	}

	private void updateDialogs()
	{
		// The order matters: getNextNode reads _CurStoryNode, which must already be the step on
		// screen, and createNewDialog reads the _NextStoryNode that getNextNode produces.
		NextDialog.setUpdateState(DialogItem.UpdateState.normal);
		_CurStoryNode = _NextStoryNode;
		_CurConverNode = _NextConverNode;
		NextDialog.SetDisable(true);
		NextDialog.Setshowbg(true);
		getNextNode();
		CurDialog = NextDialog;
		if ((bool)CurDialog)
		{
			CurDialog.startTyping();
		}
		// After the last step no dialog is created, so NextDialog still refers to the current box.
		if (!Runtime.RuntimeServices.EqualityOperator(_NextStoryNode, null))
		{
			createNewDialog();
		}
		if (OutDialog != null)
		{
			UnityEngine.Object.Destroy(OutDialog.gameObject);
		}
		OutDialog = null;
		m_state = AnimState.Normal;
		_LastSpeakTurn = _CurSpeakTurn;
		mutexOnNextStep = true;
	}

	private void createNewDialog()
	{
		GameObject gameObject = null;
		if (_NextStoryNode.characterType == StoryNode.CharacterType.player)
		{
			gameObject = (GameObject)UnityEngine.Object.Instantiate(CharactorDialog.gameObject);
		}
		else
		{
			gameObject = (GameObject)UnityEngine.Object.Instantiate(NPCDialog.gameObject);
		}
		NextDialog = (DialogItem)gameObject.GetComponent("DialogItem");
		NextDialog.SetCharacterType(_NextStoryNode.characterType);
		NextDialog.Init(_NextConverNode);
		// The current and target positions both start at the item's own rect; the slide states
		// then move them.
		NextDialog.initAnimPos(new Vector2(NextDialog.rect.x, NextDialog.rect.y), new Vector2(NextDialog.rect.x, NextDialog.rect.y));
	}

	private void getNextNode()
	{
		if (_CurStoryNode.NextStepId <= endStepId)
		{
			_NextStoryNode = new StoryNode();
			// Steps are looked up by NextStepId, and nextIndex only supplies the step after that.
			// With ids 1, 3, 10, after step 1 is shown the next node is step 3 with NextStepId 10.
			_NextStoryNode.mergeDataFrom(m_data[Runtime.RuntimeServices.op_Addition("step", _CurStoryNode.NextStepId)]);
			if (nextIndex < m_StepIdList.length)
			{
				_NextStoryNode.NextStepId = fortress.Global.INT32(m_StepIdList[nextIndex]);
			}
			else
			{
				_NextStoryNode.NextStepId = endStepId + 1;
			}
			nextIndex++;
			_NextConverNode = new ConversationNode();
			switch (m_nodeType)
			{
			case StoryNodeType.pveLevel:
			case StoryNodeType.pveChapter:
				if (nodeParam.Contains("order"))
				{
					// "order" follows the step id of the conversation being loaded.
					nodeParam["order"] = _CurStoryNode.NextStepId;
				}
				else
				{
					nodeParam.Add("order", _CurStoryNode.NextStepId);
				}
				break;
			case StoryNodeType.common:
				nodeParam = null;
				break;
			}
			_NextConverNode.mergeDataFrom(m_data[Runtime.RuntimeServices.op_Addition("step", _CurStoryNode.NextStepId)], m_nodeType, nodeParam);
		}
		else
		{
			_NextStoryNode = null;
			_NextConverNode = null;
		}
	}

	private void startTyping()
	{
	}

	public virtual void skipCurChapter()
	{
		if ((bool)CurDialog)
		{
			UnityEngine.Object.Destroy(CurDialog.gameObject);
			CurDialog = null;
		}
		if ((bool)OtherSideDialog)
		{
			UnityEngine.Object.Destroy(OtherSideDialog.gameObject);
			OtherSideDialog = null;
		}
		if ((bool)OutDialog)
		{
			UnityEngine.Object.Destroy(OutDialog.gameObject);
			OutDialog = null;
		}
		if ((bool)NextDialog)
		{
			UnityEngine.Object.Destroy(NextDialog.gameObject);
			NextDialog = null;
		}
		// Pops this menu immediately; the skip button calls this directly, and the story's end
		// calls it through TheEnd.
		MenuMgr.getInstance().PopMenu(string.Empty, "trans_immediate");
	}

	public override void OnPopOver()
	{
		((CollectionBase)m_StepIdList).Clear();
	}

	internal int compareStepId(object obja, object objb)
	{
		// Returns a negative, zero or positive value as a comparer does; for example, 3 against 10
		// gives -7, so 3 sorts first.
		return fortress.Global.INT32(obja) - fortress.Global.INT32(objb);
	}
}
