using System;
using UnityEngine;
using Boo.Lang;

/// <summary>
/// The base of the animations that sit as a component on a UIObject's game object. PlayAnim
/// starts one with its end callback; the subclass moves the object in Update and ends the play
/// through OnFinish or StopAnim, which call the end callback once. isFinish stays true until the
/// first PlayAnim.
/// </summary>
[Serializable]
public class IAnimation : MonoBehaviour
{
	protected bool isFinish = true;

	protected bool isLoop;

	protected ICallable endDel;

	private float speedRate = 1f;

	private float moveRate = 1f;

	private float limit = 1f;

	public virtual void PlayAnim(bool isLoop, ICallable endDel)
	{
		this.isLoop = isLoop;
		this.endDel = endDel;
		isFinish = false;
	}

	public virtual void PlayAnim(float time, ICallable endDel)
	{
		PlayAnim(false, endDel);
	}

	public virtual void PlayAnim(float startVal, float endVal, ICallable updateDel, ICallable endDel)
	{
		PlayAnim(false, endDel);
	}

	public virtual void PlayAnim(BothwayExtendAnim.ExtendStyle style, float duration, ICallable endDel)
	{
		PlayAnim(false, endDel);
	}

	public virtual void PlayAnim(Vector2 startPos, Vector2 endPos, ICallable endDel)
	{
		PlayAnim(false, endDel);
	}

	public virtual void PlayAnim(bool isLoop, string prefixName, string texTypeName, int frameCnt, ICallable endDel)
	{
		PlayAnim(isLoop, endDel);
	}

	/// <summary>
	/// Ends the play (calling the end callback if it was still playing) and, with destroy, removes
	/// the component from its object.
	/// </summary>
	public virtual void StopAnim(bool destroy)
	{
		if (!isFinish)
			OnFinish();
		if (destroy)
			UnityEngine.Object.Destroy(this);
	}

	/// <summary>
	/// Marks the play finished and calls the end callback.
	/// </summary>
	protected virtual void OnFinish()
	{
		isFinish = true;
		ICallable del = endDel;
		endDel = null;
		if (del != null)
			del.Call(new object[0]);
	}

	public virtual void Update()
	{
	}

	public virtual void Draw()
	{
	}

	public virtual float MulSpeed
	{
		get { return speedRate; }
		set { speedRate = value; }
	}

	public virtual float MoveSpeed
	{
		get { return moveRate; }
		set { moveRate = value; }
	}

	public virtual object UpperLimit
	{
		set { limit = Convert.ToSingle(value); }
	}
}
