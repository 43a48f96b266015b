/*
 * Subclass of IScreenplay that, when valid, sets A to 30 and V to -5 before the base start. Finish
 * zeroes V, and the acceleration step runs the base step only once S reaches 1, after clamping S
 * there and zeroing V and A.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class DisappearScreenplay : IScreenplay
{
	protected override void UpdateStart()
	{
		if (!IsValid())
		{
			return;
		}
		data.A = 30f;
		data.V = -5f;
		base.UpdateStart();
	}
	
	protected override void UpdateFinish()
	{
		data.V = 0f;
		base.UpdateFinish();
	}
	
	protected override void UpdateAcc()
	{
		if (!(data.S >= 1f))
		{
			return;
		}
		if (!(data.S < 1f))
		{
			data.S = 1f;
			data.V = 0f;
			data.A = 0f;
		}
		base.UpdateAcc();
	}
	
	protected override void UpdateDes() => base.UpdateDes();

	protected override void UpdateIdle() => base.UpdateIdle();

	protected override void UpdateNone() => base.UpdateNone();

	public override void SetValue(string name, object o) => base.SetValue(name, o);

	protected override bool IsValid() => base.IsValid();
}
