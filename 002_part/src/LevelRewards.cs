/*
 * Shows the level-up rewards popup. Init clones the row prefabs once into two fixed pools. Each
 * push reads the unlock entries and rewards from the LevelUp singleton. If any reward id lies in
 * 30001–30100, a chest entry is built and put first among the unlock entries. Both lists are then
 * filled from the pools by index, and the scroll view is rebuilt, dropping the unlock header and
 * list when there are no unlock entries. Both buttons pop the menu and run LevelUp's CloseMenu and
 * check. OnPopOver clears the lists and destroys every pooled clone.
 */
using System;
using fortress;
using UnityEngine;
using SELSAREN.DataTable;
using fortress.Map;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using System.Collections;
using Array = UnityScript.Lang.Array;

[Serializable]
public class LevelRewards : PopMenu
{
	public UIList unlockList;
	public UIList rewardList;
	public UnlockItem unlockItem;
	public RewardItem rewardItem;
	/// <summary>
	/// Pool of clones made from unlockItem in Init; OnPush uses entry i for unlock entry i, so its
	/// length caps how many unlock rows can be shown.
	/// </summary>
	public ListItem[] unlockItems;
	public ListItem[] rewardItems;
	public Label unlock;
	public Label rewards;
	public SimpleLabel unlock_bg;
	public SimpleLabel reward_bg1;
	public SimpleLabel reward_bg2;
	public SimpleLabel reachLevel;
	public SimpleLabel level;
	public SimpleLabel titlebg;
	public Label line;
	public Label line2;
	public Button bntClaim;
	public Button btnItems;
	/// <summary>
	/// Level taken from the push parameter; the OK button passes it to the kingdom gate hint.
	/// </summary>
	private int showLev;
	public ScrollView scrollView;

	public LevelRewards()
	{
	}

	public override void Init()
	{
		base.Init();
		unlockList.growDown = true;
		rewardList.growDown = true;
		unlockList.Init();
		rewardList.Init();
		unlock.txt = fortress.Data.getArString("LevelUp.Unlocked");
		rewards.txt = fortress.Data.getArString("Common.Rewards");
		title.txt = fortress.Data.getArString("Common.LevelUp_title");
		reachLevel.txt = fortress.Data.getArString("Common.Congratulation");
		bntClaim.txt = fortress.Data.getArString("Common.OK_Button");
		btnItems.txt = fortress.Data.getArString("Common.ViewChest");
		// OK pops this menu and runs LevelUp's close and check first, then the alliance join check
		// and the kingdom gate hint for showLev.
		bntClaim.OnClick = new Action<object>(delegate(object param)
		{
			MenuMgr.instance.PopMenu(string.Empty);
			LevelUp.instance().CloseMenu();
			LevelUp.instance().check();
			PopAllianceJoiner();
			KingdomGateLogic.Instance.HintKingDomGateUnlock(showLev);
		});
		// The chest button opens InventoryMenu with selectedTab 2 and selectedList 4 instead of
		// running the alliance and gate steps.
		btnItems.OnClick = new Action<object>(delegate(object param)
		{
			MenuMgr.instance.PopMenu(string.Empty);
			LevelUp.instance().CloseMenu();
			LevelUp.instance().check();
			object inventoryParams = new Hash
			{
				{
					"selectedTab",
					2
				},
				{
					"selectedList",
					4
				}
			};
			MenuMgr.getInstance().PushMenu("InventoryMenu", inventoryParams);
		});
		// Clones are made once here and reused by index on every push rather than created per
		// push.
		for (int i = 0; i < this.unlockItems.Length; i++)
		{
			this.unlockItems[i] = (UnlockItem)UnityEngine.Object.Instantiate(this.unlockItem);
		}
		for (int i = 0; i < this.rewardItems.Length; i++)
		{
			this.rewardItems[i] = (RewardItem)UnityEngine.Object.Instantiate(this.rewardItem);
		}
		btnClose.SetVisible(false);
	}

	/// <summary>
	/// Only runs when the seed has no alliance. If the seed list alliance_join_attract_lvs is
	/// non-empty, the popup opens once when the player level equals an entry, e.g. list [5, 12] at
	/// level 12. Otherwise levels 4 and 10 trigger it.
	/// </summary>
	private void PopAllianceJoiner()
	{
		Array attractLevels = (object[])Global.GetObjectValues(GameMain.instance().getSeed()["alliance_join_attract_lvs"]);
		int playerLevel = GameMain.instance().getPlayerLevel();
		if (Alliance.getInstance().hasAllianceInSeed())
		{
		}
		else
		{
			if (attractLevels != null && attractLevels.length != 0)
			{
				IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(attractLevels);
				while (enumerator.MoveNext())
				{
					object current = enumerator.Current;
					if (playerLevel == Global.INT32(current))
					{
						MenuMgr.instance.PushMenu("AllianceJoinerPop", null, "trans_pop");
						break;
					}
				}
				// Returns whether or not a level matched, so the 4 and 10 fallback applies only
				// when the seed list is null or empty.
				return;
			}
			if (_Global.IsValueInArray(new int[]
			{
				4,
				10
			}, playerLevel))
			{
				MenuMgr.instance.PushMenu("AllianceJoinerPop", null, "trans_pop");
			}
		}
	}

	/// <summary>
	/// Scans rewards in order and returns a type 7 unlock entry for the first reward whose id is
	/// above 30000 and at most 30100, e.g. 30005 matches but 30000 does not. Its description is
	/// formatted with the chest level; null if none match.
	/// </summary>
	private LevelUp.UnlockItem hasFreeChest()
	{
		LevelUp.Reward reward = null;
		Array rewards = LevelUp.instance().GetRewards();
		for (int i = 0; i < rewards.length; i++)
		{
			object obj = rewards[i];
			if (!(obj is LevelUp.Reward))
			{
				// Elements that are not already LevelUp.Reward are coerced before the cast.
				obj = RuntimeServices.Coerce(obj, typeof(LevelUp.Reward));
			}
			reward = (LevelUp.Reward)obj;
			if (reward.id > 30000 && reward.id <= 30100)
			{
				return new LevelUp.UnlockItem
				{
					type = 7,
					texturePath = reward.texturePath,
					name = reward.name,
					description = Data.getArString("Common.LevelChestDesc", new int[]
					{
						MystryChestControl.Instance.GetLevelOfChest(reward.id)
					})
				};
			}
		}
		return null;
	}

	public override void OnPush(object param)
	{
		base.OnPush(param);
		this.unlockList.Clear();
		this.rewardList.Clear();
		object seed = GameMain.instance().getSeed();
		// The parameter must be a Hashtable with a "level" key; the `as` cast gives null for any
		// other type.
		this.showLev = Global.INT32((param as Hashtable)["level"]);
		Array unlockItems = LevelUp.instance().GetUnlockItems();
		Array rewards = LevelUp.instance().GetRewards();
		LevelUp.UnlockItem unlockItem = this.hasFreeChest();
		if (unlockItem != null)
		{
			// Unshift makes the chest entry row 0, so it uses the first pooled clone and shifts
			// the other entries down by one.
			unlockItems.Unshift(unlockItem, new object[0]);
		}
		// Each entry i goes into clone i, so the entry count, including any chest entry, must not
		// exceed the unlockItems pool length.
		for (int i = 0; i < unlockItems.length; i++)
		{
			LevelUp.UnlockItem unlockItem2 = unlockItems[i] as LevelUp.UnlockItem;
			this.unlockList.AddItem(this.unlockItems[i]);
			this.unlockItems[i].icon.useTile = true;
			this.unlockItems[i].SetRowData(unlockItem2);
		}
		for (int i = 0; i < rewards.length; i++)
		{
			LevelUp.Reward reward = rewards[i] as LevelUp.Reward;
			this.rewardList.AddItem(this.rewardItems[i]);
			this.rewardItems[i].icon.useTile = true;
			// Type 8 gets the generic icon sheet with no frame. Type 7 gets the item sheet, framed
			// only for chest ids. Other types keep whatever sprite and frame the clone already
			// had.
			if (reward.type == 8)
			{
				this.rewardItems[i].icon.tile.spt = TextureMgr.instance().ElseIconSpt();
				(this.rewardItems[i] as RewardItem).frame.SetVisible(false);
			}
			else
			{
				if (reward.type == 7)
				{
					this.rewardItems[i].icon.tile.spt = TextureMgr.instance().ItemSpt();
					if (reward.id > 30000 && reward.id <= 30100)
					{
						(this.rewardItems[i] as RewardItem).frame.SetVisible(true);
					}
					else
					{
						(this.rewardItems[i] as RewardItem).frame.SetVisible(false);
					}
				}
			}
			this.rewardItems[i].icon.tile.name = reward.texturePath;
			// The quantity is shown as text by concatenating it onto an empty string.
			this.rewardItems[i].description.txt = string.Empty + reward.quant;
			this.rewardItems[i].title.txt = reward.name;
		}
		// With a chest, the chest button is shown and OK moves to x 50 to make room for it;
		// without one, OK sits alone at x 199.
		if (unlockItem != null)
		{
			this.btnItems.SetVisible(true);
			this.bntClaim.rect.x = 50f;
		}
		else
		{
			this.btnItems.SetVisible(false);
			this.bntClaim.rect.x = 199f;
		}
		if (unlockItems.length > 0)
		{
			this.scrollView.component = new UIObject[]
			{
				this.unlock,
				this.line,
				this.unlockList,
				this.line2,
				this.rewards,
				this.rewardList
			};
		}
		else
		{
			this.scrollView.component = new UIObject[]
			{
				this.rewards,
				this.rewardList
			};
		}
		// Layout is recomputed after the component set changes, then the view scrolls to the top
		// so each push starts at the first row.
		this.scrollView.AutoLayout();
		this.scrollView.MoveToTop();
		SoundMgr.instance().PlayEffect("rare_drop", false);
	}

	/// <summary>
	/// Empties both lists, then destroys every pooled clone and clears the scroll view's objects.
	/// </summary>
	public override void OnPopOver()
	{
		this.unlockList.Clear();
		this.rewardList.Clear();
		for (int i = 0; i < this.unlockItems.Length; i++)
		{
			UIObject.TryDestroy(this.unlockItems[i]);
		}
		for (int i = 0; i < this.rewardItems.Length; i++)
		{
			UIObject.TryDestroy(this.rewardItems[i]);
		}
		this.scrollView.clearUIObject();
	}

	public override void DrawItem()
	{
		this.titlebg.Draw();
		this.reachLevel.Draw();
		this.scrollView.Draw();
		this.btnItems.Draw();
		this.bntClaim.Draw();
	}

	public override void Update()
	{
		this.scrollView.Update();
	}

	public override bool OnBackButton()
	{
		return true;
	}
}
