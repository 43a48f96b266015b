/*
 * A text field that hides typed characters behind asterisks and shares the static keyboard and
 * active-target state held on InputText. On repaint it copies the open keyboard's text into txt
 * and draws only the masked string; other events go to the base TextField. Clicking makes this
 * field the active target, finishing any other active input first. It then opens a new keyboard or
 * reuses the current one. Input ends when the keyboard hides after being visible (DT_HIDE) or
 * reports done (DT_DONE). finishInput clears the active target and runs txt through inputDone.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PasswordField : TextField
{
	string star;
	public override int Draw ()
	{
		FontMgr.SetStyleFont(mystyle, font);
		if (Event.current.type == EventType.Repaint) {
			if (InputText.keyboard != null && TouchScreenKeyboard.visible && InputText.activeTarget == this) {
				txt = InputText.keyboard.text;
				// The masked string is rebuilt each time the keyboard text is copied in, so the
				// shown asterisks keep pace with typing.
				UpdateString ();
				done = false;
				lastVisible = true;

			}				
			GUI.Label (rect, star, mystyle);
		} else
			base.Draw ();
		
		// The lastVisible and done flags make sure each input session is finished only once.
		if (!TouchScreenKeyboard.visible && InputText.activeTarget == this && lastVisible && !done) {
			finishInput (InputText.DT_HIDE);
		} else if (InputText.activeTarget == this && InputText.keyboard != null && InputText.keyboard.done && !done) {
			finishInput (InputText.DT_DONE);
			
		}
		return -1;
	}
	
	public override string _txt {
		get {return txt;}
		set {
			txt = value;
			UpdateString ();
		}
	}


	protected override void UpdateString(){
		// One asterisk per character of txt, so the shown length matches the real length.
		star = string.Empty;
		for(int i = 0; i< txt.Length; i++){
			star+="*";
		}
	}
	
	protected override void inner_Click(bool _bool){
		mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture(activeBackground);
		
		if(InputText.activeTarget != this){
			InputText inputText = InputText.activeTarget as InputText;
			if(inputText != null){
				inputText.finishInput (InputText.DT_FOCUSOUT);
				InputText.closeActiveInput();
			}
		}
		
		// A new keyboard opens only when none is open, the current one is inactive, or it belongs
		// to another field; otherwise the open keyboard just gets the filtered text.
		if(InputText.keyboard == null || !InputText.keyboard.active || InputText.activeTarget != this){
			txt = filterInput(txt);
			TouchScreenKeyboard.hideInput = hidInput;
			InputText.keyboard = TouchScreenKeyboard.Open (txt, type, true, isMultiLine, true);
			
			if(handleTextClicked != null)
				handleTextClicked.Call(new object[0]);
		}else {
			InputText.keyboard.text = filterInput(txt);
		}
		
		// The previous target's background is reset before this field takes its place.
		if(InputText.activeTarget != null){
			InputText.activeTarget.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture(normalBackground);
		}
		InputText.activeTarget = this;
	}
	
	public override void finishInput (int type)
	{
		lastVisible = false;
		done = true;
		mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture(normalBackground);
		
		if(InputText.activeTarget == this)
			InputText.activeTarget = null;
		
		txt = inputDone(txt);
		
	}
}
