using System;
using UnityEngine;

/// <summary>
/// Turns a UIObject as it draws: from the begin angle by the rotate angle (in degrees), at speed
/// * rotateMultiple degrees a second, then it stays there. Direction 1 turns the angle down
/// (begin - rotate), 0 turns it up (begin + rotate). The object turns about its pivot point, its
/// centre unless createPivotPoint chose another.
/// </summary>
[Serializable]
public class Rotate
{
	public int rotateMultiple = 10;

	public float currentAngle;

	protected UIObject item;

	protected int speed = 1;

	protected int direction = 1;

	protected float beginAngle;

	protected float rotateAngle;

	protected bool playing;

	protected float startTime;

	// The pivot as a part of the object's rect: (0.5, 0.5) is its centre.
	protected Vector2 pivot = new Vector2(0.5f, 0.5f);

	public virtual void init(UIObject item, int speed, int direction, float beginAngle, float rotateAngle)
	{
		this.item = item;
		this.speed = speed;
		this.direction = direction;
		setBeginAndRotateAngle(beginAngle, rotateAngle);
		playing = false;
	}

	/// <summary>
	/// The pivot as one of the nine points of the rect, row by row from 0 (top left) to 8
	/// (bottom right); 4 is the centre.
	/// </summary>
	public virtual void createPivotPoint(int point)
	{
		pivot = new Vector2((point % 3) * 0.5f, (point / 3) * 0.5f);
	}

	public virtual void setRotateDirection(int direction)
	{
		this.direction = direction;
	}

	/// <summary>
	/// Starts the turn again from beginAngle.
	/// </summary>
	public virtual void setBeginAndRotateAngle(float beginAngle, float rotateAngle)
	{
		this.beginAngle = beginAngle;
		this.rotateAngle = rotateAngle;
		currentAngle = beginAngle;
		startTime = Time.time;
	}

	public virtual void playEffect()
	{
		playing = true;
		startTime = Time.time;
		currentAngle = beginAngle;
	}

	public virtual void updateEffect()
	{
		if (!playing)
			return;
		float turned = Mathf.Min(speed * rotateMultiple * (Time.time - startTime), Mathf.Abs(rotateAngle));
		float sign = (direction == 1 ? -1f : 1f) * Mathf.Sign(rotateAngle);
		currentAngle = beginAngle + sign * turned;
	}

	public virtual void drawItems()
	{
		if (item == null)
			return;
		updateEffect();
		Matrix4x4 org = GUI.matrix;
		Vector3 center = new Vector3(item.rect.x + item.rect.width * pivot.x, item.rect.y + item.rect.height * pivot.y, 0f);
		GUI.matrix = org * Matrix4x4.TRS(center, Quaternion.Euler(0, 0, currentAngle), Vector3.one) * Matrix4x4.TRS(-center, Quaternion.identity, Vector3.one);
		item.Draw();
		GUI.matrix = org;
	}
}
