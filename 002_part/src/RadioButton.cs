/*
 * A checkbox that shows as checked only while its controller's chosen button is this one.
 */
using UnityEngine;


/// <summary>
/// 单选框 ...
/// </summary>
[System.Serializable]
public class RadioButton : CheckBox
{ 	
	private RadioButtonController controller;
	
	public override int Draw ()
	{
		if (!visible) {
			return 0;
		}
		// When both category and content are set, the label is looked up as "category.content";
		// otherwise txt is used as it is.
		if(category != string.Empty && content != string.Empty)
			txt = fortress.Data.getArString(category + "." + content);
		// SetController must be called before the first visible Draw, because the controller is
		// read here.
		bool toggle = GUI.Toggle(rect,(controller.choosedBtn == this),txt,mystyle);
		// toggleBool holds the last drawn state, so the controller is told only when the button
		// changes to checked.
		if (toggle != toggleBool) {
				if (toggle) {
					controller.ChooseButton(this);
				}
				toggleBool = toggle;
		}
		return -1;
	}
	
	public virtual void SetController (RadioButtonController ctrl)
	{
		controller = ctrl;
	}

}
