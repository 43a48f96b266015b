/*
 * Holds an effect record's id, duration and type; ShakeCamera is the only type.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class InnerEffect : BaseVO
{
	[Serializable]
	public enum InnerEffectType
	{
		ShakeCamera
	}

	public int EffectId;

	public float Duration;

	public InnerEffectType Type;
}
