using System;

/// <summary>
/// Toggle buttons of which one at most is selected: selecting one (by a click or by
/// setSelectedButton) unselects the others and calls buttonChangedFunc with it. A click on the
/// selected button leaves it selected.
/// </summary>
[Serializable]
public class RadioGroup
{
	public Action<ToggleButton> buttonChangedFunc;
	protected UnityScript.Lang.Array buttons = new UnityScript.Lang.Array();

	public virtual void addButton(ToggleButton button)
	{
		buttons.Push(button);
		button.valueChangedFunc2 = new Action<ToggleButton, bool>(OnButtonChanged);
	}

	protected virtual void OnButtonChanged(ToggleButton button, bool selected)
	{
		if (!selected)
		{
			button.selected = true;
			return;
		}
		setSelectedButton(button, true);
	}

	public virtual void setSelectedButton(ToggleButton button, bool selected)
	{
		button.selected = selected;
		if (!selected)
			return;
		for (int i = 0; i < buttons.length; i++)
		{
			ToggleButton other = buttons[i] as ToggleButton;
			if (other != button)
				other.selected = false;
		}
		if (buttonChangedFunc != null)
			buttonChangedFunc(button);
	}

	public virtual ToggleButton getSelectedButton()
	{
		for (int i = 0; i < buttons.length; i++)
		{
			ToggleButton button = buttons[i] as ToggleButton;
			if (button.selected)
				return button;
		}
		return null;
	}

	public virtual void SetVisible(bool visible)
	{
		for (int i = 0; i < buttons.length; i++)
			(buttons[i] as ToggleButton).SetVisible(visible);
	}

	public virtual void SetDisable(bool disable)
	{
		for (int i = 0; i < buttons.length; i++)
			(buttons[i] as ToggleButton).SetDisabled(disable);
	}
}
