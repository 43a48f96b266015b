/*
 * Provides one lazily created shared instance through getInstance. createEffect takes an effect
 * type and its parameters and returns without producing any effect.
 */
using System;
using Boo.Lang;
using UnityScript.Lang;
using Runtime = Boo.Lang.Runtime;

[Serializable]
public class EffectFactory
{
	[NonSerialized]
	private static EffectFactory instance;

	public static EffectFactory getInstance()
	{
		if (Runtime.RuntimeServices.EqualityOperator(instance, null))
		{
			instance = new EffectFactory();
		}
		return instance;
	}

	public virtual void createEffect(InnerEffect.InnerEffectType type, object @params)
	{
		if (type == InnerEffect.InnerEffectType.ShakeCamera)
		{
			return;
		}
	}
}
