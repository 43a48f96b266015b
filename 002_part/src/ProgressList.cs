/*
 * A list of progress items that can be collapsed, partly expanded or fully expanded, tracked by
 * the isHide and isShowAll flags. UpdateData removes items that report they are finished, updates
 * the rest, and re-lays out the list only when something was removed. ShowPart and ShowCur rebuild
 * rect from rectFixed and grow it item by item. Depending on growDown, the rect either grows
 * downward or has its top moved up.
 */
using UnityEngine;

[System.Serializable]
public class ProgressList : UIList
{
	
	bool isHide = false;
	bool isShowAll = false;
	UIObject m_parent;

	public override void Init (UIObject parent)
	{
		base.Init ();
		this.m_parent = parent;
		isHide = false;
		isShowAll = false;
	}
	
	public override void UpdateData ()
	{
		ListItem item;
		bool isNeedRefresh = false;
		// Walks backwards so that RemoveAt does not shift items that have not been visited yet.
		for (int i = items.length-1; i>=0; i--) {
			item = items[i] as ListItem;
			if (item.willBeRemoved()) {
				items.RemoveAt(i);
				isNeedRefresh = true;
			}
			else {
				item.UpdateData();
			}
		}
		if (isNeedRefresh)
			RefreshPos();
	}

	public override void ShowAll ()
	{
		RefreshPos();
		isHide = false;
		isShowAll = true;
	}

	public override void ShowPart ()
	{
		RefreshPos();
		// The rect is enlarged only for more than two items; otherwise it keeps whatever size it
		// had.
		if (items.length>2) {
			this.rect = this.rectFixed;
			for (int i = 0; i < items.length; i++) {
				// 靠上对齐
				if (growDown) {
					this.rect.height += (items[i] as UIObject).rect.height;						
					} 
				else {
					this.rect.y -= (items[i] as UIObject).rect.height;
					this.rect.height += (items[i] as UIObject).rect.height;
				}	
			}
		}

		// With an empty list the state flags are left as they were.
		if (items.length>0) {
		isHide = false;
		isShowAll = false;
		}
	}
	
	public override void ShowCur(){
		RefreshPos();
		this.rect = this.rectFixed;
		// Only the first three items enlarge the rect upward, so the expanded area stays three
		// items tall. Items past the third only move the y positions of existing items.
		for (int i = 0; i < items.length; i++) {
			if (i<3) {
				this.rect.y -= (items[i] as UIObject).rect.height;
			  this.rect.height += (items[i] as UIObject).rect.height;
			} else {
				for (int j = items.length-1; j >= items.length-3; j--) {
					(items[j] as UIObject).rect.y -= (items[i] as UIObject).rect.height;
				}
				(items[i-3] as UIObject).rect.y += (items[i] as UIObject).rect.height * 3;
			}				
		}
			
		
		isHide = false;
		isShowAll = false;
	}
	
	public override void Hide ()
	{
		// Collapsing restores the fixed rect.
		this.rect = this.rectFixed;
		isHide = true;
	}
	
	public override bool IsHide ()
	{
		return isHide;
	}
	
	public override bool IsShowAll(){
		return isShowAll;
	}
	
	public override int GetItemsCnt ()
	{
		return items.length;
	}

}
