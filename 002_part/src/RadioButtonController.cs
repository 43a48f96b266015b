/// <summary>
/// Keeps the one chosen RadioButton of a group; each button of the group draws as on only while it
/// is the chosen one.
/// </summary>
[System.Serializable]
public class RadioButtonController
{
	public RadioButton choosedBtn;

	public virtual void ChooseButton(RadioButton btn)
	{
		choosedBtn = btn;
	}
}
