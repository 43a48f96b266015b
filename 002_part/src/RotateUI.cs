/*
 * Draws a label rotated by targetrotation degrees and scaled about the centre of its rect, only
 * during repaint events. Update turns the angle at m_speed degrees per second once Begin is
 * called. After SetPeriod, Update also loops the label through a hidden, fade-in, shown and
 * fade-out cycle. InitSpeed switches that cycle off and shows the label fully opaque.
 */
using UnityEngine;

[System.Serializable]
public class RotateUI : Label {

	private float m_speed;
	
	private int m_direction;
	
	public float targetrotation;
	
	private bool isBegin;
	
	private float periodShow;
	
	private float periodHide;
	
	private float changetimer = 2.0f;
	
	private bool isPeriod;

	private Vector3 scale = Vector3.one;
	
	private float timer;

	private float orinalalpha = 1.0f;

	public virtual void InitSpeed(float speed,int dir)
	{
		m_speed = speed;
		m_direction = dir;
		periodShow = 0;
		periodHide = 0;
		isPeriod = false;
		visible = true;
		alpha = 1;
	}

	public virtual void SetPeriod()
	{
		periodShow = 3;
		periodHide = 12;
		isPeriod = true;
		timer = 0;
	}
	
	public virtual void SetScale(Vector3 param)
	{
		scale = param;
	}

	public override int Draw ()
	{
        if (!visible)
            return 0;

        if (Event.current.type == EventType.Repaint)
        {
            if (alpha > 0)
            {
                // The GUI alpha recorded here is written back before base.Draw; when alpha is 0
                // the last recorded value is used instead.
                orinalalpha = GUI.color.a;
                var tint = GUI.color;
                tint.a = alpha;
                GUI.color = tint;
            }
            
			Matrix4x4 org=GUI.matrix;
			Vector2 center = new Vector2(rect.x + rect.width * 0.5f,rect.y + rect.height * 0.5f);
  
			Vector2 chpoint=GUIUtility.GUIToScreenPoint(center);
			Vector2 absChPoint=GUIUtility.GUIToScreenPoint(Vector2.zero);
			
			// The point keeps its offset from the GUI origin, and only that origin is mapped
			// through the current GUI.matrix.
			chpoint-=absChPoint;
			absChPoint=org*new Vector4(absChPoint.x,absChPoint.y,0,1);
			chpoint+=absChPoint;//计算出绝对坐标值
			
			// Moves the centre to the origin, rotates and scales, then moves it back, so the
			// centre stays fixed; for a centre at (100,50), that point maps to itself.
			Matrix4x4 final=Matrix4x4.TRS(chpoint,Quaternion.Euler(0,0,targetrotation),scale)*Matrix4x4.TRS(-chpoint,Quaternion.identity,Vector3.one);
			GUI.matrix=final*org;
			var color = GUI.color;
			color.a = orinalalpha;
			GUI.color = color;
			base.Draw();
			// Restoring the matrix keeps later GUI drawing unrotated.
			GUI.matrix=org;
		}

		return 0;
	}
	
	public override void Update()
	{
		if (isPeriod == true) {
			timer += Time.deltaTime;
			// With SetPeriod values: 0–12s hidden, 12–14s fade in (at 13s alpha is 0.5), 14–17s
			// opaque, 17–19s fade out, then the timer restarts.
			if (timer > 0 && timer <= periodHide) {
				alpha = 0;
				visible = false;
			} else if (timer > periodHide && timer <= periodHide + changetimer) {
				alpha = (timer - periodHide) / changetimer;
				visible = true;
			} else if (timer > (periodHide + changetimer) && timer <= (periodHide + changetimer + periodShow)) {
				alpha = 1;
				visible = true;
			} else if (timer > (periodHide + changetimer + periodShow) 
				&& timer <= (periodHide + changetimer + periodShow + changetimer)) {
				alpha = 1 - (timer - periodHide - changetimer - periodShow) / changetimer;
				visible = true;
			} else if (timer > periodHide + changetimer + periodShow + changetimer) {
				timer = 0;
				alpha = 0;
				visible = false;
			}
		}

		// The fade cycle above runs even while rotation is stopped.
		if(isBegin == false)
			return;
		
		// Any direction other than 1 or -1 leaves the angle unchanged.
		if(m_direction == 1)
			targetrotation += m_speed * Time.deltaTime;
		else if(m_direction == -1)
			targetrotation -= m_speed * Time.deltaTime;
	}
	
	public virtual void SetStaticAngle(float param)
	{
		targetrotation = param;
	}

	public virtual void Begin()
	{
		isBegin = true;
	}

	public virtual void End()
	{
		isBegin = false;
	}
	
	public virtual bool hasBegined()
	{
		return isBegin;
	}

}
