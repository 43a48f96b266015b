/*
 * Drives a stone-type picker made of an arc control with five slots, each tied to a stone
 * category, and a scroll list showing the stones of the current category. Init must run before
 * SetStoneType or any touch, because it builds the slot-to-category table and hooks the arc's
 * touch callback. A touch on a different slot changes the current type, moves the arc highlight
 * and calls OnSelect with the slot index. UpdateCurrent then fetches, sorts and pads the stones
 * and hands them to the list.
 */
using System;
using Boo.Lang;


[System.Serializable]
public class GearStoneSelect
{
	private int mCurrentType = 0;
	private int[] mArcIndexToCategory;
	public ArcSelectControl arcSelectControl;
	public ScrollList stonesView;
	public Comparison<InventoryInfo> sortFunction = null;
	public Boo.Lang.ICallable OnSelect = null;
	private bool willToTop = false;
	private bool disableInput = false;
	
	public virtual void  Init ()
	{
		this.InitArcIndexToCategory ();
		
		this.InitArcControl ();
		
		willToTop = false;
	}
	
	private void  InitArcIndexToCategory ()
	{
		int arcCount = 5;
		mArcIndexToCategory = new int[arcCount];
		mArcIndexToCategory [0] = Constant.StoneType.Red;
		mArcIndexToCategory [1] = Constant.StoneType.Blue;
		mArcIndexToCategory [2] = Constant.StoneType.Green;
		mArcIndexToCategory [3] = Constant.StoneType.Grey;
		mArcIndexToCategory [4] = Constant.StoneType.All;
	}
	
	public virtual void  UpdateCurrent ()
	{
		UnityScript.Lang.Array stoneArray = GearManager.Instance ().GetStonesByType (mCurrentType);
		if (stonesView == null) {
			return;
		}
		
		if (sortFunction != null) {
			// With no sortFunction the stones keep the order the manager returned.
			stoneArray.Sort ((x, y) => sortFunction ((InventoryInfo)x, (InventoryInfo)y));
		}
		
		int addCount;
		// 宝石部分最小实例化5个格子，如果不够补上空实例化；如果多于5个用完完为止
		if( stoneArray.length > 4 )
		{
			// Worked numbers: 3 stones give addCount 5, so two empty entries are appended; 7
			// stones give addCount 8, so one empty entry is appended.
			addCount = stoneArray.length + 1;
		}
		else
		{
			addCount = 5;
		}
		for(int i = stoneArray.length; i < addCount;++i )
		{
			InventoryInfo info = new InventoryInfo();
			info.id = Constant.Gear.InValidStoneID;
			stoneArray[i] = info;
		}
		
		// A true value set through Reset scrolls the list back to the top once, before the new
		// data arrives, and is then cleared.
		if (willToTop) {
			stonesView.ResetPos ();
			willToTop = false;
		}
		
		stonesView.SetData (stoneArray);
		stonesView.Update ();
	}
	
	
	
	public virtual int CurrentType {
		get {
			return mCurrentType;
		}
	}
	
	/// <summary>
	/// The value is cast to bool, so anything else throws InvalidCastException.
	/// </summary>
	public virtual object Reset {
		set {
			willToTop = (bool)value;
		}
	}
	
	public virtual void SetStoneType (int type)
	{
		mCurrentType = type;
		// If no slot maps to the type, mCurrentType still changes but the arc highlight stays
		// where it was.
		for (int i = 0; i < mArcIndexToCategory.Length; i++) {
			if (mArcIndexToCategory [i] == type) {
				arcSelectControl.SetCurrentItem (i);
				break;
			}
		}
	}
	
	private void OnTouchEnd (int index)
	{
		int category = mArcIndexToCategory [index];
		// Touching the slot that is already selected does nothing, so OnSelect is not raised.
		if (category == mCurrentType) {
			return;
		}
		
		this.SetStoneType (category);
		
		if (OnSelect != null) {
			OnSelect.Call (new object[] { index });
		}
	}
	
	private void InitArcControl ()
	{
		
		arcSelectControl.Init ();
		arcSelectControl.OnTouchEnd = OnTouchEnd;
		arcSelectControl.UseTile = true;
	}
	
	public virtual void  Update ()
	{
		
		arcSelectControl.Update ();
		
	}
	
	public virtual void  Draw ()
	{
		arcSelectControl.Draw ();
	}
	
	public virtual object DisableInput {
		set {
			disableInput = (bool)value;
		}
	}
	
	public virtual void OnPopOver ()
	{
		arcSelectControl.OnPopOver ();
		
		// 当退出的时候(如退到上一层菜单，如果石头列表显示在界面之外必须清空石头显示和数据
		GearItems.Instance ().DestroyBackStoneItem ();
	}
	
	public virtual void Stop ()
	{
		arcSelectControl.Stop ();
	}
}
