/*
 * A text-entry box that puts an InputText inside a ScrollView, drawn on top of a frame label whose
 * background changes while input is active. Init must run first: it sizes the scroll, frame and
 * text from rect, records the text's starting height, and hooks the text's start, done and end
 * callbacks into this class. When content is set or input ends, scrollSetting measures the text.
 * If it no longer fits, the text grows and scrolling turns on; otherwise the text goes back to its
 * starting height and scrolling is off.
 */
using UnityEngine;
using Boo.Lang;

[System.Serializable]
public class InputTextArea : UIObject
{
	public Label lblFrame;
	public InputText Text;
	
	public ScrollView scroll;
	protected string activeBackground = "Textures/UI/decoration/type_box2";
	protected string normalBackground = "Textures/UI/decoration/type_box";
		
	/// <summary>
	/// Optional Boo callable that may rewrite the finished string; when it is null the text is
	/// passed through unchanged.
	/// </summary>
	public ICallable inputDoneFunc = null;

	/// <summary>
	/// Spare space added below the measured text when it grows, so the last lines are not flush
	/// with the bottom edge.
	/// </summary>
	static int additionalHeight = 100;

	public override void Update ()
	{
		base.Update ();
		scroll.Update ();
	}
	
	public override void Init ()
	{
		base.Init ();
		Text.Init ();
		// The scroll area is inset 10 px from the frame's top-left; the text is sized 20 px
		// smaller than the frame.
		scroll.rect = new Rect (rect.x + 10, rect.y + 10, rect.width - 15, rect.height - 20);
		lblFrame.rect = rect;
		Text.rect = new Rect (0, 0, rect.width - 20, rect.height - 20);
		
		Text.AutoChangeStatus = false;
		
		// Must be recorded here before any scrollSetting call, because scrollSetting restores this
		// height whenever the text fits again.
		originalHeight = (int)Text.rect.height;
		Text.inputDoneFunc = inputDoneInternal;
		Text.startInput = StartInput;
		Text.endInput = EndInput;
		scroll.clearUIObject ();
		scroll.addUIObject (Text);
		scroll.AutoLayout ();
		scroll.MoveToTop ();
		scroll.scrollAble = false;
	}

	public override int Draw ()
	{
		lblFrame.Draw ();
		scroll.Draw ();
		return 0;
	}
	
	string inputDoneInternal (string str)
	{
		string returnString;
		if (inputDoneFunc != null) {
			// The Boo callable returns an object, so the result is coerced to string before it is
			// handed back to the InputText.
			returnString = (string)Boo.Lang.Runtime.RuntimeServices.Coerce (inputDoneFunc.Call (new object[] { str }), typeof(string));
		} else {
			returnString = str;
		}
		return returnString;
	}
		
	void scrollSetting (string content)
	{
		// Example: with a 200 px frame the scroll is 180 px high; text measuring 120 px gives 220,
		// which exceeds 180, so the text becomes 220 high and scrolling is enabled.
		int txtHeight = Text.GetTxtHeight () + additionalHeight;
		if (txtHeight > scroll.rect.height) {
			Text.rect.height = txtHeight;
			scroll.AutoLayout ();
			scroll.scrollAble = true;
		} else {
			scroll.scrollAble = false;
			Text.rect.height = originalHeight;
			scroll.AutoLayout ();
		}
		
	}
	
	int originalHeight;

	public virtual void SetTextContent (string content)
	{

		Text.txt = content;

		scrollSetting (content);
		
	}
	
	void StartInput ()
	{
		lblFrame.mystyle.normal.background = (Texture2D)TextureMgr.instance ().LoadTexture (activeBackground);
	}
	
	void EndInput (string content)
	{
		scrollSetting (content);
	
		lblFrame.mystyle.normal.background = (Texture2D)TextureMgr.instance ().LoadTexture (normalBackground);

	}
	
	
}
