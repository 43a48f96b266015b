/*
 * Shows troop buff or debuff data as rows in a scroll view, one cloned GearTroopItem per troop.
 * SetDatas stores the dictionary and flag and rebuilds the rows. First the old rows are released.
 * Entries are then ordered by the fixed troopIds sequence, with the remaining keys after them, and
 * each non-null entry becomes a row with alternating highlight. The isBuff flag also picks the
 * header labels to update and draw: attack, life, speed and load when it is set, and deattack and
 * delife otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using fortress;
using UnityEngine;
[Serializable]
public class GearTroopTable : UIObject
{
	public ScrollView view;
	public Label attack;
	public Label life;
	public Label speed;
	public Label load;
	public Label deattack;
	public Label delife;
	public GearTroopItem item;

	/// <summary>
	/// Keyed by troop type id, the same values listed in troopIds.
	/// </summary>
	private Dictionary<int,GearTroopItemData> datas;
	
	private List<GearTroopItem> items;

	public GearTroopItem.Mode mode;

	private bool isBuff = false;
	
	/// <summary>
	/// Display order of troop types. Keys missing from this list come after these.
	/// </summary>
	int [] troopIds = {1,9,2,3,20,4,8,13,16,19,5,7,10,14,17,6,11,12,15,18};
	
	/// <summary>
	/// Init must run first, because Refresh adds rows to the items list that Init creates.
	/// </summary>
	public virtual void SetDatas( Dictionary<int,GearTroopItemData> value ,bool _isBuff )
	{
		datas = value;
		isBuff = _isBuff;
		Refresh();
	}

	public override void Init ()
	{
		view.Init();
		attack.Init();
		attack.txt = Data.getArString("Common.Attack");
		life.Init();
		life.txt = Data.getArString("Common.Life");
		speed.Init();
		speed.txt = Data.getArString("Common.Speed");
		load.Init();
		deattack.txt = Data.getArString("Common.DeAttack");
		deattack.Init();
		delife.txt = Data.getArString("Common.DeLife");
		delife.Init();
		items = new List<GearTroopItem>();
	}
	
	public override void Update ( )
	{
		view.Update();
		if(isBuff){
			attack.Update();
			life.Update();
			speed.Update();
			load.Update();
		}else{
			deattack.Update();
			delife.Update();
		}
	}
	
	public override int Draw ()
	{
		if(!visible)
			return 0;
		
		GUI.BeginGroup(rect);
		view.Draw();
		
		if(isBuff){
			attack.Draw();
			life.Draw();
			speed.Draw();
			load.Draw();
		}else{
			deattack.Draw();
			delife.Draw();
		}
		GUI.EndGroup();
		
		return 0;
	}
	
	private void Refresh()
	{
		// A null dictionary leaves the current rows in place.
		if(datas!=null)
		{
			DestroyResource();
			
			view.clearUIObject();
			
			int rowIndex = 0;
			
			List<GearTroopItemData> list = new List<GearTroopItemData>();
			Dictionary<int,GearTroopItemData> cache = new Dictionary<int, GearTroopItemData>();
			
			Hashtable pMap = new Hashtable();  
			foreach(KeyValuePair<int, GearTroopItemData> pair in datas)
			{
				GearTroopItemData value  = pair.Value as GearTroopItemData;
				
				// Every entry reaches cache whichever branch runs, so no entry is filtered out
				// here.
				bool notCached = true;
				if(isBuff){
					if( value.CheckHasbuff() ){
						cache.Add(pair.Key, pair.Value);
						notCached = false;
					}
				}else{
					if( value.CheckHasDebuff() ){
						cache.Add(pair.Key, pair.Value);
						notCached = false;
					}
				}
				
				if(notCached){
					cache.Add(pair.Key, pair.Value);
				}
			}
			
			// For keys 2, 1 and 30, this pass adds 1 then 2 in troopIds order, and the next pass
			// appends 30. pMap records the keys already placed so the next pass skips them.
			int vType = 0;
			for ( int i = 0; i < troopIds.Length; i++ )
			{
				vType = troopIds[i];
				if(cache.ContainsKey(vType))
 				{
 					list.Add( cache[vType] );
 					pMap.Add( vType, true);
 				}
			}
			
			// Keys outside troopIds follow in the cache's enumeration order.
			foreach(KeyValuePair<int, GearTroopItemData> pair in cache)
			{
				vType = pair.Key;
				if(!pMap.Contains(vType))
				{
					list.Add(pair.Value as GearTroopItemData);
				}
			}
			
			foreach(GearTroopItemData data in list )
			{
				// Null entries are skipped without advancing rowIndex, so the striping stays alternate.
				if(data == null)
					continue;
				// Each row is registered with both the scroll view and items, so DestroyResource
				// can release it later.
				GearTroopItem newItem = MonoBehaviour.Instantiate(item) as GearTroopItem;
				view.addUIObject(newItem);
				items.Add(newItem);
				newItem.Init();
				newItem.TheMode = mode;
				newItem.IsBuff = isBuff;
				newItem.Data = data;
				// Rows 0, 2, 4 and so on are highlighted.
				if(rowIndex % 2 == 0)
					newItem.HiLighted = true;
				else
					newItem.HiLighted = false;
				
				rowIndex ++;
			}
			
			// Layout runs once, after all rows are added.
			view.AutoLayout();
		}
	}
	
	/// <summary>
	/// Orders null first, then by ascending id.
	/// </summary>
	private int Comp( GearTroopItemData a ,GearTroopItemData b )
	{
		if(a==null)
			return -1;
		if(b==null)
			return 1;
		if(a.id < b.id)
			return -1;
		if(a.id > b.id)
			return 1;
		return 0;
	}
	
	private float CenterX( Rect r )
	{
		return r.x;
	}
	private float Interval( Rect r )
	{
		return r.width;
	}

	/// <summary>
	/// Calls OnPopOver on each row before clearing the list, then empties the scroll view. The null
	/// checks let it run even before Init has created the list.
	/// </summary>
	public virtual void DestroyResource()
	{
		if(items != null)
		{
			for(int i = 0;i<items.Count;i++)
			{
				items[i].OnPopOver();
			}
			items.Clear();
		}
		
		if(view != null)
			view.clearUIObject();
		
	}
	
	public virtual void OnPush ()
	{
		view.AutoLayout();
	}
	
	public override	 void OnPopOver ()
	{
		DestroyResource();
	}
}
