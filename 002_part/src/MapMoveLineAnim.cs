/*
 * Shows a map route line only while the game is in the world scene. Start sets the state to
 * MOVE_ON and applies lineMat2D, and each active Update re-enables the renderer, flips the line
 * once on MOVE_ON and hides it in unlisted states.
 */
using UnityEngine;

/**
 * 地图路线动画
 */

[System.Serializable]
public class MapMoveLineAnim : MonoBehaviour
{	
	// 移动状态
	public Constant.MoveState m_State = Constant.MoveState.NO_MOVE;
	
	private float time;
	private int delta=1;
	private int curFrameIndex=1;
	
	
	private bool isOver;
	private Vector2 toCoor;
	private bool ifShowDefendingIcon;
	
	public int loopCnt=-1;
	public bool isEncamped=false;
	
	private int MarchId;
	
	private bool isAttack =false;
	
	public bool isactive=false;
	
	public bool isChangeVir=false;
	
	public Material lineMat2D = null;

	// Use this for initialization
	public virtual void  Start (){
		
		m_State = Constant.MoveState.MOVE_ON;
		toCoor = new Vector2 (0,0);
		ifShowDefendingIcon = true;
		isactive = true;
		isChangeVir=false;
		isAttack =false;
		
		// Replaces the renderer's material with whatever lineMat2D holds.
		this.renderer.material = lineMat2D;
	}
	
	// Update is called once per frame
	public virtual void  Update (){

		// Before Start sets isactive, or outside the world scene, the renderer keeps its last
		// setting.
		if(isactive==false || GameMain.instance() == null || GameMain.instance().getScenceLevel() != GameMain.WORLD_SCENCE_LEVEL)
		{
			return;
		}
		this.renderer.enabled = true;
		
		// Reset on every active frame.
		isEncamped = false;
		
		switch (m_State) {
			case  Constant.MoveState.NO_MOVE:
				break;
				
			case  Constant.MoveState.MOVE_END:
				break;
			case  Constant.MoveState.MOVE_ON:
				//垂直
				if(!isChangeVir)
				{
					// Set before rotating so the 180-degree Z flip happens only on the first
					// MOVE_ON frame.
					isChangeVir= true;
					
					this.gameObject.transform.Rotate(0,0,180);
				}
				
				
				break;
			default:
				// Undoes the enable above, hiding the line for this frame.
				this.renderer.enabled = false;
				break;
		}	
	
	}
	
	
	public virtual Constant.MoveState getMoveState( )
	{
		return m_State;
	}
	
	public virtual void setMoveState( Constant.MoveState state)
	{
		// Takes effect on the next active Update.
		m_State =  state;
	}

	public virtual void setAttackFlag(bool state)
	{
		isAttack=state;
	}

	public virtual void  setMarchid(int mid)
	{
		MarchId=mid;
	}
}
