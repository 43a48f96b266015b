/*
 * Subclass of IScreenplay that zeroes V and A on finish, and runs the base acceleration step only
 * once S reaches 1, after clamping S there and zeroing V and A.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class ArcInScreenplay : IScreenplay
{
	private double mRate;
	
	protected override void UpdateStart()
	{
		if (!IsValid())
		{
			return;
		}
		base.UpdateStart();
	}
	
	protected override void UpdateFinish()
	{
		data.V = 0f;
		data.A = 0f;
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
}
