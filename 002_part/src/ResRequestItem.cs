/*
 * Ties a resource slider to a numeric text field for one resource type. Slider steps 0 to 4 map
 * through values to amounts, which are written into the text field and forwarded to
 * ResourceBarChangingFunc. GetValue parses whatever the text field holds, so a typed amount
 * overrides the slider.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
using Boo.Lang.Runtime;

[Serializable]
public class ResRequestItem : UIObject
{
	public int Type;
	public ResourceBar resourceBar;
	public Label lblIcon;
	public Label lblK;
	public InputText txt;
	public ComposedUIObj com;
	public ICallable ResourceBarChangingFunc;
	private static int[] values = new int[]
	{
		0,
		500000,
		1000000,
		2000000,
		3000000
	};
	public virtual long GetValue()
	{
		return fortress.Global.INT64(this.txt.txt);
	}
	public virtual void SetValue()
	{
		this.txt.txt = "0";
		this.resourceBar.SetCurValue(0L);
	}
	public virtual void Init(int type)
	{
		this.Type = type;
		this.com.rect = this.rect;
		this.resourceBar.Init(4L);
		this.lblK.txt = string.Empty;
		this.lblK.mystyle.normal.textColor = fortress.Global.RGB(101, 76, 44);
		this.txt.type = TouchScreenKeyboardType.NumberPad;
		this.txt.filterInputFunc = InputText.FilterInputForNumber;
		// Nine digits cap typed amounts at 999999999.
		this.txt.maxChar = 9;
		this.txt.Init();
		// The type code chosen in Init picks the icon texture.
		this.lblIcon.mystyle.normal.background = Resource.getResourceTexure(this.Type);
		this.resourceBar.valueChangingFunc = new ADL(resBarChanging);
	}
	public override void Clear()
	{
		this.com.clearUIObject();
	}
	public virtual void InitValue(int val)
	{
		resourceBar.SetCurValue((long)val);
		// val indexes values, so it must be 0 to 4; for example, 2 sets the text to 1000000.
		this.txt.txt = RuntimeServices.op_Addition(values[val],
			string.Empty);
	}
	public override void Update()
	{
	}
	private void resBarChanging(int val)
	{
		// Writes the step's amount over any typed text before notifying the popup.
		this.txt.txt = RuntimeServices.op_Addition(values[val],
			string.Empty);
		if (!RuntimeServices.EqualityOperator(this.ResourceBarChangingFunc, null))
		{
			this.ResourceBarChangingFunc.Call(new object[]
			{
				val
			});
		}
	}
	public override int Draw()
	{
		this.com.Draw();
		return 0;
	}
}
