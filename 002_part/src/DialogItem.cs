/*
 * Draws one speaker's dialog box and animates it onto and off the screen, driven by a state value
 * that the owning menu sets and polls. Init loads the avatar texture, the localized name and the
 * text, then wires the full-area button to endTyping. When typing finishes, by a click or by the
 * typing text's own callback, the button is rewired to gotoNext, which sends "next_con" to the
 * menu. Draw dispatches on the state: slide-ins ease toward endPos while the background fades in,
 * and fadeOut lowers GUI alpha before passing through wait to outImmediate.
 */
using System;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class DialogItem : FullClickItem
{
	[Serializable]
	public enum UpdateState
	{
		normal,
		inImmediate,
		outImmediate,
		fadeOut,
		fadeIn,
		inToLeft,
		inToRight,
		wait
	}

	public SimpleLabel BG;

	public SimpleLabel BGFrame;

	public Label NameLable;

	public Label LightBox;

	public Label avatar;

	public TypingText Conversation;

	public SimpleButton nextButton;

	public ICallable typeEndFunc;

	protected bool noButton;

	protected bool showbg;

	protected bool showNextBtn;

	protected float dtime;

	private UpdateState curState;

	private Vector2 endPos = Vector2.zero;

	private Vector2 m_CurPos = Vector2.zero;

	private Vector2 m_DesirePos = Vector2.zero;

	public StoryNode.CharacterType characterType;

	private ConversationNode m_data;

	private float m_alphaPer;

	private Matrix4x4 oldMatrix;

	private Matrix4x4 bgMatrix;

	public float rotateY;

	public float rotateZ;

	public Texture2D tex;

	public string resName;

	public virtual void Init(ConversationNode data)
	{
		rotateY = 0f;
		rotateZ = 0f;
		m_data = data;
		base.Init();
		line.mystyle.normal.background = null;
		showbg = false;
		showNextBtn = false;
		btnDefault.OnClick = new Action(endTyping);
		if (characterType == StoryNode.CharacterType.player)
		{
			// Player avatars load directly. Other avatars go through the OTA loader with a default
			// texture, and resName is kept so the menu's "res loaded" notification can reach
			// loadOTACallback on this item.
			tex = TextureMgr.instance().LoadTexture(data.AvatarImage, TexturePath.PVE);
		}
		else
		{
			ResLoadHandles resLoadHandles = new ResLoadHandles();
			resLoadHandles.MsgType = data.AvatarImage.ToLower();
			resLoadHandles.SetCallBackMenu("StoryMenu");
			resName = data.AvatarImage.ToLower();
			tex = TextureMgr.instance().LoadTextureByOTA(data.AvatarImage.ToLower(), "pve_Default", resLoadHandles);
		}
		// Clamp stops the texture from repeating when it is sampled at its edges.
		tex.wrapMode = TextureWrapMode.Clamp;
		NameLable.txt = fortress.Data.getArString(data.NPCName);
		// A fresh next button is always created here, so any button assigned before Init is
		// replaced.
		nextButton = new FTENPCNextButton();
		nextButton.Sys_Constructor();
		nextButton.clickParam = FTEConstant.Action.ShowNext;
		setNextButton(nextButton);
		Conversation.wholeText = fortress.Data.getArString(data.Conversation);
		// When typing reaches the end on its own, onEndTyping does the same rewiring that a click
		// does when it ends typing early.
		Conversation.typeEndFunc = new CallableAction(new Action(onEndTyping));
		Conversation.numPerSec = 90;
		curState = UpdateState.normal;
		m_alphaPer = 0f;
	}

	/// <summary>
	/// Requests the texture again, without handles, once the menu reports the resource loaded,
	/// replacing the default texture shown until then.
	/// </summary>
	public virtual void loadOTACallback()
	{
		tex = TextureMgr.instance().LoadTextureByOTA(m_data.AvatarImage.ToLower(), "pve_Default", null);
	}

	public virtual void SetCharacterType(StoryNode.CharacterType type)
	{
		characterType = type;
	}

	public virtual void gotoNext()
	{
		showNextBtn = false;
		btnDefault.SetVisible(false);
		MenuMgr.instance.sendNotification("next_con", null);
	}

	/// <summary>
	/// Only fadeOut resets the alpha progress, so a fade always starts fully opaque; the slide-in
	/// states rely on Init having set it to 0.
	/// </summary>
	public virtual void setUpdateState(UpdateState param)
	{
		curState = param;
		if (curState == UpdateState.fadeOut)
		{
			m_alphaPer = 0f;
		}
	}

	public virtual UpdateState getUpdateState()
	{
		return curState;
	}

	public virtual ConversationNode getData()
	{
		return m_data;
	}

	public virtual void setEndPos(Vector2 param)
	{
		endPos = new Vector2(param.x, param.y);
	}

	public virtual void initAnimPos(Vector2 cur, Vector2 disire)
	{
		m_CurPos = new Vector2(cur.x, cur.y);
		m_DesirePos = new Vector2(disire.x, disire.y);
	}

	public override int Draw()
	{
		switch (curState)
		{
		case UpdateState.normal:
			NormalDraw();
			break;
		case UpdateState.outImmediate:
			// Moves the box off screen to x 1000 rather than hiding it, and still calls
			// NormalDraw.
			rect.x = 1000f;
			showbg = false;
			showNextBtn = false;
			NormalDraw();
			break;
		case UpdateState.inImmediate:
			rect.x = endPos.x;
			rect.y = endPos.y;
			showbg = true;
			NormalDraw();
			// inImmediate lasts one frame: the box snaps to endPos and reverts to normal, which is
			// the state the menu's Update waits for.
			curState = UpdateState.normal;
			break;
		case UpdateState.inToLeft:
			// The target moves 2700 units per second and is clamped to ±1000, while the drawn x
			// eases toward it with a lerp factor of 2×deltaTime. At 60 fps the target moves 45
			// units per frame and x closes about 3% of the remaining gap.
			m_DesirePos.x -= Time.deltaTime * Mathf.Abs(2700);
			m_DesirePos.x = Mathf.Clamp(m_DesirePos.x, -1000f, 1000f);
			m_CurPos.x = Mathf.Lerp(m_CurPos.x, m_DesirePos.x, Time.deltaTime * 2f);
			rect.x = m_CurPos.x;
			// Once the box passes endPos it is pinned there, so it never overshoots; FadeInDraw
			// needs rect.x to equal endPos.x exactly before it can finish.
			if (!(m_CurPos.x >= endPos.x))
			{
				rect.x = endPos.x;
			}
			FadeInDraw();
			break;
		case UpdateState.inToRight:
			m_DesirePos.x += Time.deltaTime * Mathf.Abs(2700);
			m_DesirePos.x = Mathf.Clamp(m_DesirePos.x, -1000f, 1000f);
			m_CurPos.x = Mathf.Lerp(m_CurPos.x, m_DesirePos.x, Time.deltaTime * 2f);
			rect.x = m_CurPos.x;
			// Mirrors the left slide: the box is pinned once it moves past endPos going right.
			if (!(m_CurPos.x <= endPos.x))
			{
				rect.x = endPos.x;
			}
			FadeInDraw();
			break;
		case UpdateState.fadeOut:
			// At 2.4 per second, alpha goes from 1 to 0 in about 0.42 s; the saved GUI alpha is
			// restored after drawing so later elements are unaffected.
			m_alphaPer += 2.4f * Time.deltaTime;
			float savedAlpha = GUI.color.a;
			float fadeAlpha = 1f - m_alphaPer;
			fadeAlpha = Mathf.Clamp(fadeAlpha, 0f, 1f);
			Color color3 = GUI.color;
			color3.a = fadeAlpha;
			GUI.color = color3;
			NormalDraw();
			Color color2 = GUI.color;
			color2.a = savedAlpha;
			GUI.color = color2;
			if (!(m_alphaPer < 1f))
			{
				// In wait, Draw matches no case and draws nothing during the 0.1 s before
				// changeStateToOutImm runs. Invoke finds that method by its name string, so
				// renaming it breaks this step.
				curState = UpdateState.wait;
				this.Invoke("changeStateToOutImm", 0.1f);
			}
			break;
		}
		return 0;
	}

	private void changeStateToOutImm()
	{
		curState = UpdateState.outImmediate;
	}

	private void NormalDraw()
	{
		if (!visible)
		{
			return;
		}
		base.Draw();
		if (showbg)
		{
			BG.Draw();
			((SimpleLabel)Conversation).Draw();
		}
		GUI.BeginGroup(rect);
		avatar.DrawTex(((UIObject)avatar).rect, tex, new Rect(2f, 0f, tex.width - 2, tex.height - 2));
		NameLable.Draw();
		GUI.EndGroup();
		if (showNextBtn)
		{
			nextButton.Draw();
		}
	}

	private void FadeInDraw()
	{
		if (!visible)
		{
			return;
		}
		base.Draw();
		float savedAlpha = GUI.color.a;
		// The background stays at alpha 0 until m_alphaPer reaches 2.6 (about 0.72 s at 3.6 per
		// second), then its alpha is m_alphaPer − 2.6; for example, 3.1 gives 0.5.
		m_alphaPer += 3.6f * Time.deltaTime;
		Color color;
		if (m_alphaPer > 3.6f)
		{
			color = GUI.color;
			color.a = 1f;
			GUI.color = color;
		}
		Color color2;
		if (m_alphaPer > 2.6f)
		{
			float fadeAlpha = m_alphaPer - 2.6f;
			color2 = GUI.color;
			color2.a = fadeAlpha;
			GUI.color = color2;
		}
		else
		{
			color2 = GUI.color;
			color2.a = 0f;
			GUI.color = color2;
		}
		BG.Draw();
		color = GUI.color;
		color.a = savedAlpha;
		GUI.color = color;
		GUI.BeginGroup(rect);
		avatar.DrawTex(((UIObject)avatar).rect, tex, new Rect(2f, 0f, tex.width - 2, tex.height - 2));
		NameLable.Draw();
		GUI.EndGroup();
		// The slide-in ends only when the fade has passed 3.6 (about 1 s) and the box sits exactly
		// on endPos; the menu then sees the normal state.
		if (m_alphaPer > 3.6f && rect.x == endPos.x)
		{
			curState = UpdateState.normal;
		}
	}

	public virtual void setNextButton(SimpleButton btn)
	{
		nextButton = btn;
		nextButton.SetVisible(false);
		// Places the button 10 units past the right edge of the name label minus its width, and 20
		// units above the bottom of the background; endTyping and onEndTyping later place it
		// relative to the text.
		btn.rect.x = ((UIObject)NameLable).rect.x + ((UIObject)NameLable).rect.width - btn.rect.width + 10f;
		btn.rect.y = BG.rect.y + BG.rect.height - btn.rect.height - 20f;
		if (nextButton is FTENPCNextButton)
		{
			(nextButton as FTENPCNextButton).setshakeTime(0.5f);
		}
	}

	public override void Update()
	{
		if (nextButton != null)
		{
			nextButton.Update();
		}
		if (Conversation != null)
		{
			Conversation.Update();
		}
	}

	public virtual void SetDisable(bool param)
	{
		btnDefault.SetVisible(param);
		if (nextButton != null)
		{
			nextButton.SetVisible(param);
		}
	}

	public virtual void Setshowbg(bool param)
	{
		showbg = param;
	}

	public virtual void SetshowNextBtn(bool param)
	{
		showNextBtn = param;
	}

	public virtual void startTyping()
	{
		Conversation.startTyping();
	}

	/// <summary>
	/// A click made while typing cannot yet end is ignored; otherwise the full text is shown and
	/// the item moves to the same state that onEndTyping sets.
	/// </summary>
	public virtual void endTyping()
	{
		if (Conversation.canEndType)
		{
			Conversation.endTyping();
			btnDefault.OnClick = new Action(gotoNext);
			SetshowNextBtn(true);
			nextButton.rect.x = Conversation.rect.x + Conversation.rect.width - nextButton.rect.width + 60f;
			nextButton.rect.y = BG.rect.y + BG.rect.height - nextButton.rect.height - 10f;
		}
	}

	private void onEndTyping()
	{
		btnDefault.OnClick = new Action(gotoNext);
		SetshowNextBtn(true);
		nextButton.rect.x = Conversation.rect.x + Conversation.rect.width - nextButton.rect.width + 60f;
		nextButton.rect.y = BG.rect.y + BG.rect.height - nextButton.rect.height - 10f;
	}

	/// <summary>
	/// Linear interpolation: percent 0 gives fx and 1 gives tx; for example, fx 0, tx 100 and
	/// percent 0.25 give 25.
	/// </summary>
	protected virtual float func_linear(float fx, float tx, float percent)
	{
		return fx * (1f - percent) + tx * percent;
	}
}
