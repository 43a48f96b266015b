/*
 * Subclass of IScreenplay whose acceleration step negates A on each call while V is not positive;
 * with V positive, once S reaches 1 it clamps S, zeroes V and A, then runs the base step.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class ArcOutScreenplay : IScreenplay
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
		if (!(data.V > 0f))
		{
			data.A = -data.A;
		}
		else
		{
			if (!(data.S >= 1f))
			{
				return;
			}
			if (data.S >= 1f || !(data.S > -1f))
			{
				data.S = 1f;
				data.V = 0f;
				data.A = 0f;
				base.UpdateAcc();
			}
		}
	}
}
