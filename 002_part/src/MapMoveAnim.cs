/*
 * Drives one march marker on the world map. Each UpdateAnim call takes the time left and the whole
 * travel time, places the object between m_StartPos and m_ToCoor, and uses m_State to decide
 * whether the marker is shown, parked on its target tile or given a particle effect.
 * fortress.Data.b3D picks one of two layouts. In 3D, tile coordinates are scaled by the tile size,
 * the height follows an arc sampled by InitMoveLine and looked up by GetCurHeight, the object is
 * tilted toward the map camera, and renderers fade through the _AlphaFade shader value. In 2D,
 * positions are offset from m_StartPos. The object must be set up with InitObj and the setters
 * (and InitMoveLine in 3D) before UpdateAnim runs, because Move and GetCurHeight read that state.
 */
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[System.Serializable]
public class MapMoveAnim : MonoBehaviour
{
	/// <summary>
	/// Selects what UpdateAnim does on each call; it is set from outside through setMoveState.
	/// </summary>
	private Constant.MoveState m_State;

	private int m_marchType;
		
	/// <summary>
	/// Target tile; ChangeDir swaps it with m_StartPos on the first RETURNING update.
	/// </summary>
	private Vector2 m_ToCoor;
		
	/// <summary>
	/// Start tile for interpolation; in 2D it is also the world offset that MoveOn and Move add to
	/// the scaled tile coordinates.
	/// </summary>
	private Vector2 m_StartPos;
		
	private SELSARENSprite m_Sprite;
		
	public Material m_Mat;

	public Material m_Mat3D;

	public Material m_ArrowMat;

	public Material m_ArrowMat3D;

	private GameObject m_LookTarget;

	private Quaternion m_DefaultRotation;

	private Vector3 m_LastTargetPosition;

	private Bezier m_Bezier;

	/// <summary>
	/// Arc samples built by InitMoveLine, one Vector3 per whole unit of x from 0 to floor(length),
	/// which GetCurHeight searches.
	/// </summary>
	private Array m_lineVert;

	private float m_TileWorldWidth;

	private float m_TileWorldHeight;

	/// <summary>
	/// Lets ChangeDir run once per InitObj, on the first RETURNING update.
	/// </summary>
	private bool m_bChange;

	private float m_localOffset;

	/// <summary>
	/// True while a fade is in progress; Update calls UpdateAlpha only while it is set, and only in
	/// 3D.
	/// </summary>
	private bool m_bAlpha;

	private float m_stepAlpha;

	private bool m_bFadeIn;

	private bool m_bFadeOut;

	private float m_curAlpha;

	private bool m_bInitMat;

	/// <summary>
	/// Arc length given to InitMoveLine; Move starts a fade-out once a returning march comes within
	/// 0.6 of it.
	/// </summary>
	private float m_length;
		
	public GameObject m_partical;

	private string m_generalName;

	/// <summary>
	/// Last visibility applied by EnableRender; calls that repeat the same value do nothing.
	/// </summary>
	private bool m_enableRender;

	private Component[] m_renders;

	public MapMoveAnim()
	{
		m_generalName = string.Empty;
	}

	public virtual void Start()
	{
		EnableRender(true);
	}

	/// <summary>
	/// Resets the marker for a new march: MOVE state, zeroed coordinates, 5 by 5 tiles, the
	/// ChangeDir flag re-armed, and a fade-in requested.
	/// </summary>
	public virtual void InitObj()
	{
		m_State = Constant.MoveState.MOVE;
		m_ToCoor = new Vector2(0f, 0f);
		m_StartPos = new Vector2(0f, 0f);
		m_Sprite = TextureMgr.instance().GeneralSpt();
		m_TileWorldWidth = 5f;
		m_TileWorldHeight = 5f;
		m_bChange = true;
		Transform arrowTransform = this.transform.Find("arrow");
		GameObject arrow = ((!arrowTransform) ? null : arrowTransform.gameObject);
		// 3D keeps the authored rotation as the base for the camera tilt in UpdateAnim; 2D lifts
		// the object to y 3.1, scales x and z by 40, and gives the body and its arrow child the
		// flat materials.
		if (fortress.Data.b3D)
		{
			if (m_LookTarget == null)
			{
				m_LookTarget = GameObject.Find("mapCamera");
			}
			m_DefaultRotation = base.transform.localRotation;
		}
		else
		{
			float posY = 3.1f;
			Vector3 localPosition = base.transform.localPosition;
			localPosition.y = posY;
			base.transform.localPosition = localPosition;
			int scaleX = 40;
			Vector3 localScale = base.transform.localScale;
			localScale.x = scaleX;
			base.transform.localScale = localScale;
			int scaleZ = 40;
			Vector3 localScale2 = base.transform.localScale;
			localScale2.z = scaleZ;
			base.transform.localScale = localScale2;
			base.renderer.material = m_Mat;
			arrow.renderer.material = m_ArrowMat;
		}
		m_bAlpha = true;
		m_stepAlpha = 0.01f;
		m_bFadeIn = true;
		m_bInitMat = true;
		m_bFadeOut = false;
	}

	public virtual void SetMarchType(int iType)
	{
		m_marchType = iType;
	}

	/// <summary>
	/// Acts only when visibility changes, and hiding also destroys the particle. In 3D renderers
	/// are just toggled. In 2D, showing restarts the fade from alpha 0 when a renderer was actually
	/// hidden or InitObj left m_bInitMat set; the flag is cleared after each renderer.
	/// </summary>
	public virtual void EnableRender(bool enable)
	{
		bool flagSet = true;
		if (m_enableRender != enable)
		{
			if (!enable)
			{
				DesTroyPatical();
			}
			// The renderer list is collected again on each change, and this cached array is the
			// one UpdateAlpha reuses.
			m_renders = base.gameObject.GetComponentsInChildren(typeof(Renderer));
			int i = 0;
			Component[] renders = m_renders;
			for (int count = renders.Length; i < count; i++)
			{
				if (fortress.Data.b3D)
				{
					renders[i].renderer.enabled = enable;
					continue;
				}
				if (renders[i].renderer.enabled != enable)
				{
					m_bInitMat = true;
				}
				renders[i].renderer.enabled = enable;
				if (enable == flagSet && m_bInitMat == flagSet)
				{
					m_bFadeIn = true;
					m_bFadeOut = false;
					m_curAlpha = 0;
					m_bAlpha = true;
				}
				if (m_bInitMat == flagSet)
				{
					m_bInitMat = false;
				}
			}
			m_enableRender = enable;
		}
	}

	/// <summary>
	/// Writes m_curAlpha to each renderer's material and steps it by m_stepAlpha per renderer, not
	/// per frame. With three renderers, alpha therefore moves 0.03 per frame and each renderer sees
	/// a slightly different value. The fade ends once alpha reaches 1 when fading in, or 0 when
	/// fading out, which takes about 100 steps of 0.01.
	/// </summary>
	private void UpdateAlpha()
	{
		if (RuntimeServices.op_Equality(m_renders, null))
		{
			m_renders = base.gameObject.GetComponentsInChildren(typeof(Renderer));
		}
		int i = 0;
		Component[] renders = m_renders;
		for (int count = renders.Length; i < count; i++)
		{
			renders[i].renderer.material.SetFloat("_AlphaFade", m_curAlpha);
			if (m_bFadeIn)
			{
				m_curAlpha += m_stepAlpha;
				if (!(m_curAlpha < 1f))
				{
					m_bAlpha = false;
				}
			}
			if (m_bFadeOut)
			{
				m_curAlpha -= m_stepAlpha;
				if (!(m_curAlpha > 0f))
				{
					m_bAlpha = false;
				}
			}
		}
	}

	/// <summary>
	/// Outside the world scene the marker is only hidden. Otherwise the texture is refreshed and
	/// the state picks visibility, particle and any jump to the target tile. Only MOVE and
	/// RETURNING are interpolated by Move.
	/// </summary>
	public virtual void UpdateAnim(double moveTime, float speed)
	{
		bool flag = true;
		MapMoveAnim mapMoveAnim = this;
		if (null == GameMain.instance() || GameMain.instance().getScenceLevel() != fortress.GameMainCS.WORLD_SCENCE_LEVEL)
		{
			EnableRender(false);
			return;
		}
		CreateAnimation(m_generalName);
		switch (m_State)
		{
		case Constant.MoveState.MOVE:
			EnableRender(true);
			DesTroyPatical();
			break;
		// RETURN parks the object on the target tile and hides it.
		case Constant.MoveState.RETURN:
			MoveOn(m_ToCoor);
			EnableRender(false);
			DesTroyPatical();
			break;
		// Entering an alliance target shows the marker with the particle effect, except for the
		// bigReinforce march type, which is hidden.
		case Constant.MoveState.ENT_ALLIANCE:
			MoveOn(m_ToCoor);
			if (m_marchType == (int)March.MarchType.bigReinforce)
			{
				EnableRender(false);
				DesTroyPatical();
			}
			else
			{
				EnableRender(true);
				CreatePartical();
			}
			break;
		case Constant.MoveState.DEC_ALLIANCE:
			MoveOn(m_ToCoor);
			EnableRender(true);
			CreatePartical();
			break;
		case Constant.MoveState.RETURNING:
			// Swapping start and target makes Move run the path backwards; clearing m_bChange
			// keeps later calls from swapping it back.
			if (flag == m_bChange)
			{
				m_bChange = false;
				mapMoveAnim.ChangeDir();
			}
			EnableRender(true);
			DesTroyPatical();
			break;
		case Constant.MoveState.SIEGE:
			EnableRender(true);
			DesTroyPatical();
			break;
		default:
			EnableRender(false);
			DesTroyPatical();
			break;
		}
		if (m_State == Constant.MoveState.RETURNING || m_State == Constant.MoveState.MOVE)
		{
			mapMoveAnim.Move(moveTime, speed);
		}
		// Only the camera's pitch is used: the x angle of the look direction from the camera to
		// the object, with yaw and roll zero, is applied on top of m_DefaultRotation.
		if (fortress.Data.b3D)
		{
			if (m_LookTarget == null)
			{
				m_LookTarget = GameObject.Find("mapCamera");
				m_LastTargetPosition = m_LookTarget.transform.position;
			}
			if (m_LookTarget != null)
			{
				m_LastTargetPosition = m_LookTarget.transform.position;
				float x = Quaternion.LookRotation(base.transform.position - m_LastTargetPosition).eulerAngles.x;
				float y = 0f;
				Quaternion rotation = Quaternion.Euler(x, y, 0f);
				base.transform.rotation = rotation * m_DefaultRotation;
			}
		}
	}

	/// <summary>
	/// Creates the effect at most once, at the current position, and afterwards only copies this
	/// object's rotation to it; DesTroyPatical clears it so it can be created again.
	/// </summary>
	public virtual void CreatePartical()
	{
		if (m_partical == null)
		{
			m_partical = ParticleMgr.GetInstance().CreateParticle("AE_Hero", base.transform.position);
		}
		m_partical.transform.rotation = base.transform.rotation;
	}

	public virtual void OnDestroy()
	{
		DesTroyPatical();
	}

	public virtual void DesTroyPatical()
	{
		if (m_partical != null)
		{
			UnityEngine.Object.Destroy(m_partical);
			m_partical = null;
		}
	}

	/// <summary>
	/// Returns this object's rotation turned 180 degrees about its own y axis.
	/// </summary>
	public virtual Quaternion GetRotation()
	{
		Quaternion rotation = Quaternion.Euler(0f, 180f, 0f);
		return base.transform.rotation * rotation;
	}

	private void ChangeDir()
	{
		Vector2 toCoor = m_ToCoor;
		m_ToCoor = m_StartPos;
		m_StartPos = toCoor;
	}

	/// <summary>
	/// Places the object on a tile without interpolation. In 3D, x = width*tileX and z =
	/// -height*tileY, so tile (10, 4) with 5 by 5 tiles lands at (50, 0.1, -20), and DEC_ALLIANCE
	/// is moved 0.1 further along -z. In 2D, x = startX + width*(tileX-1) and z = startY -
	/// height*(tileY-1) + 0.7, and DEC_ALLIANCE is set to local y 3.11, just above the 3.1 from
	/// InitObj.
	/// </summary>
	public virtual void MoveOn(Vector2 toCoor)
	{
		if (fortress.Data.b3D)
		{
			Vector3 position = this.transform.position;
			position.x = m_TileWorldWidth * toCoor.x;
			this.transform.position = position;
			Vector3 position2 = this.transform.position;
			position2.z = (0f - m_TileWorldHeight) * toCoor.y;
			this.transform.position = position2;
			if (m_State == Constant.MoveState.DEC_ALLIANCE)
			{
				Vector3 position3 = this.transform.position;
				position3.z = this.transform.position.z - 0.1f;
				this.transform.position = position3;
			}
			Vector3 position4 = this.transform.position;
			position4.y = 0.1f;
			this.transform.position = position4;
			return;
		}
		float x = m_StartPos.x + m_TileWorldWidth * (toCoor.x - 1f);
		Vector3 position5 = this.transform.position;
		position5.x = x;
		this.transform.position = position5;
		float z = m_StartPos.y - m_TileWorldHeight * (toCoor.y - 1f) + 0.7f;
		Vector3 position6 = this.transform.position;
		position6.z = z;
		this.transform.position = position6;
		if (m_State == Constant.MoveState.DEC_ALLIANCE)
		{
			Vector3 localPosition = this.transform.localPosition;
			localPosition.y = 3.11f;
			this.transform.localPosition = localPosition;
		}
	}

	public virtual void setTileWH(float width, float height)
	{
		m_TileWorldWidth = width;
		m_TileWorldHeight = height;
	}

	/// <summary>
	/// moveTime is the time left and speed the whole travel time, so the position is target -
	/// moveTime*(target-start)/speed. Example: start (0,0), target (10,4), speed 100 and moveTime
	/// 25 give (7.5, 3). Negative time leaves the object where it is.
	/// </summary>
	private void Move(double moveTime, float speed)
	{
		if (!(moveTime < 0.0))
		{
			Vector2 step = new Vector2((m_ToCoor.x - m_StartPos.x) / speed, (m_ToCoor.y - m_StartPos.y) / speed);
			float curX = (float)((double)m_ToCoor.x - moveTime * (double)step.x);
			float curY = (float)((double)m_ToCoor.y - moveTime * (double)step.y);
			if (fortress.Data.b3D)
			{
				Vector3 position = this.transform.position;
				position.x = m_TileWorldWidth * curX;
				this.transform.position = position;
				Vector3 position2 = this.transform.position;
				position2.z = 0f - m_TileWorldHeight * curY;
				this.transform.position = position2;
				// distance is the world distance covered from the start tile and serves as the x
				// for GetCurHeight. The !m_bFadeOut check keeps the fade-out from being restarted
				// every frame.
				float distance = Mathf.Sqrt(Mathf.Pow(m_TileWorldHeight * (curY - m_StartPos.y), 2f) + Mathf.Pow(m_TileWorldWidth * (curX - m_StartPos.x), 2f));
				float curHeight = GetCurHeight(distance);
				Vector3 position3 = this.transform.position;
				position3.y = curHeight;
				this.transform.position = position3;
				if (!(distance < m_length - 0.6f) && m_State == Constant.MoveState.RETURNING && !m_bFadeOut)
				{
					m_bFadeIn = false;
					m_bFadeOut = true;
					m_curAlpha = 1f;
					m_bAlpha = true;
				}
			}
			else
			{
				float x = m_StartPos.x + m_TileWorldWidth * (curX - 1f);
				Vector3 position4 = this.transform.position;
				position4.x = x;
				this.transform.position = position4;
				float z = m_StartPos.y - m_TileWorldHeight * (curY - 1f) + 0.7f;
				Vector3 position5 = this.transform.position;
				position5.z = z;
				this.transform.position = position5;
			}
		}
	}

	/// <summary>
	/// In 2D the call passes m_generalName itself, so CreateAnimation only refetches a missing
	/// sprite.
	/// </summary>
	public virtual void Update()
	{
		bool flag = true;
		MapMoveAnim mapMoveAnim = this;
		if (m_bAlpha == flag && fortress.Data.b3D)
		{
			mapMoveAnim.UpdateAlpha();
		}
		if (!fortress.Data.b3D)
		{
			mapMoveAnim.CreateAnimation(m_generalName);
		}
	}

	/// <summary>
	/// The texture changes only when animName differs from the last applied name. The tile name
	/// comes from TextureConfig for BATTLE_BG, except for march types 1, 5, 13 and 14, which use
	/// animName directly. The offset x is the sprite's absolute x divided by the atlas width, and y
	/// comes from the relative rect.
	/// </summary>
	public virtual void CreateAnimation(string animName)
	{
		if (RuntimeServices.EqualityOperator(m_Sprite, null))
		{
			m_Sprite = TextureMgr.instance().GeneralSpt();
		}
		if (m_generalName != animName)
		{
			Texture image = m_Sprite.getImage();
			string tileName = TextureConfig.instance().LoadTileNameFromSetting(animName, TextureType.BATTLE_BG);
			if (m_marchType == 1 || m_marchType == 5 || m_marchType == 14 || m_marchType == 13)
			{
				tileName = animName;
			}
			Rect absolutiveSourceRect = m_Sprite.GetAbsolutiveSourceRect(tileName);
			Rect relativeSourceRect = m_Sprite.GetRelativeSourceRect(tileName);
			if (fortress.Data.b3D)
			{
				Transform generalTransform = this.transform.Find("general");
				GameObject general = ((!generalTransform) ? null : generalTransform.gameObject);
				general.renderer.material.SetTexture("_MainTex", image);
				general.renderer.material.SetTextureOffset("_MainTex", new Vector2(absolutiveSourceRect.x / image.width, relativeSourceRect.y));
			}
			else
			{
				base.renderer.material.SetTexture("_MainTex", image);
				base.renderer.material.SetTextureOffset("_MainTex", new Vector2(absolutiveSourceRect.x / image.width, relativeSourceRect.y));
			}
			m_generalName = animName;
		}
	}

	public virtual Constant.MoveState getMoveState()
	{
		return m_State;
	}

	public virtual void setMoveState(Constant.MoveState state)
	{
		m_State = state;
	}

	public virtual void SetStartPos(float xPos, float yPos)
	{
		m_StartPos.x = xPos;
		m_StartPos.y = yPos;
	}

	public virtual void SetToCoor(int x, int y)
	{
		m_ToCoor.x = x;
		m_ToCoor.y = y;
	}

	/// <summary>
	/// Builds a cubic arc from (0, 0.1) to (length, 0.1) with control points (1, 4) and (length-1,
	/// 4), then samples it at floor(length)+1 points. Each point's x is its index, and its y comes
	/// from GetMidPoint(i/segments). For length 10.4 there are 11 points with x from 0 to 10 and a
	/// parameter step of 0.1.
	/// </summary>
	public virtual void InitMoveLine(float length)
	{
		Vector3 p = new Vector3(0f, 0.1f, 0f);
		Vector3 newPos = new Vector3(length, 0.1f, 0f);
		Vector3 newPos2 = new Vector3(1f, 4f, 0f);
		Vector3 newPos3 = new Vector3(length - 1f, 4f, 0f);
		m_length = length;
		m_Bezier = new Bezier(p, newPos2, newPos3, newPos);
		int segments = Mathf.FloorToInt(length);
		float stepX = 1f;
		int index = 0;
		int vertCount = Mathf.FloorToInt(segments + 1);
		m_lineVert = new Vector3[vertCount];
		for (int i = 0; i < segments + 1; i++)
		{
			float x = (float)i * stepX;
			Vector3 midPoint = m_Bezier.GetMidPoint((float)i * 1f / (float)segments);
			float y = midPoint.y;
			float z = 0f;
			m_lineVert[index] = new Vector3(x, y, z);
			index++;
		}
	}

	/// <summary>
	/// Returns the arc height at distance xPos plus 0.5, found by a binary search over m_lineVert
	/// and linear interpolation between the two neighbouring samples. The left half searches
	/// indices 1 to count and the right half 1 to count-2; each search stops on an exact match or
	/// when the bounds meet.
	/// </summary>
	public virtual float GetCurHeight(float xPos)
	{
		int count = m_lineVert.length;
		if (m_State == Constant.MoveState.RETURNING)
		{
			// Mirroring makes a return follow the same arc from the far end: with 11 samples, a
			// returning distance of 2 becomes 8.
			xPos = (float)(count - 1) - xPos;
		}
		float height = 0f;
		int middleIndex = m_lineVert.length / 2;
		Vector3 middle = (Vector3)m_lineVert[middleIndex];
		float result;
		Vector3 vert;
		int low;
		int high;
		int index;
		if (!(xPos > middle.x))
		{
			vert = (Vector3)m_lineVert[0];
			if (vert.x == xPos)
			{
				result = vert.y + 0.5f;
			}
			else
			{
				low = 1;
				high = count;
				index = (low + high) / 2;
				while (true)
				{
					vert = (Vector3)m_lineVert[index];
					if (vert.x < xPos)
					{
						low = index;
					}
					else if (vert.x > xPos)
					{
						high = index;
					}
					else
					{
						break;
					}
					if (low >= high - 1)
					{
						vert = (Vector3)m_lineVert[low];
						if (vert.x < xPos)
						{
							index = low + 1;
						}
						else
						{
							index = low;
						}
						break;
					}
					index = (low + high) / 2;
				}
				vert = (Vector3)m_lineVert[index];
				Vector3 previous = (Vector3)m_lineVert[index - 1];
				// Here index is the first sample at or past xPos. Example: samples at x 3 (y 2)
				// and x 4 (y 3) with xPos 3.25 give 2.25, returned as 2.75.
				height = (xPos - previous.x) / (vert.x - previous.x) * (vert.y - previous.y) + previous.y;
				result = height + 0.5f;
			}
		}
		else
		{
			vert = (Vector3)m_lineVert[count - 1];
			if (vert.x == xPos)
			{
				height = vert.y + 0.5f;
				result = height;
			}
			else
			{
				low = 1;
				high = count - 2;
				index = (low + high) / 2;
				while (true)
				{
					vert = (Vector3)m_lineVert[index];
					if (vert.x < xPos)
					{
						low = index;
					}
					else if (vert.x > xPos)
					{
						high = index;
					}
					else
					{
						break;
					}
					if (low >= high - 1)
					{
						vert = (Vector3)m_lineVert[low + 1];
						if (vert.x > xPos)
						{
							index = low;
						}
						else
						{
							index = low + 1;
						}
						break;
					}
					index = (low + high) / 2;
				}
				vert = (Vector3)m_lineVert[index];
				Vector3 next = (Vector3)m_lineVert[index + 1];
				// Here index is the last sample at or before xPos, so the slope toward the next
				// sample is used.
				height = (xPos - vert.x) / (next.x - vert.x) * (next.y - vert.y) + vert.y;
				result = height + 0.5f;
			}
		}
		return result;
	}
}
