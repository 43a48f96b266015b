/*
 * Subclass of ISinScreenplay that records V right after Begin and lets the base acceleration step
 * run only while V is at least 5.2359877 away from that value in either direction.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class FlashScreenplay : ISinScreenplay
{
	private double originV;
	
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
		if (data.V - originV >= 5.2359877f || !(originV - data.V < 5.2359877f))
		{
			base.UpdateAcc();
		}
	}
	
	public override void Begin(double s, double v, double a)
	{
		base.Begin(s, v, a);
		originV = data.V;
	}
}
