/*
 * Implements GUICommon.IGUICommonJS by relaying each call to the game's singletons and services:
 * menus through MenuMgr, tutorial state through the new-FTE manager, plus buildings, gems, items,
 * the shop and gesture input. Most methods are one-line relays. Those with logic map building type
 * ids to menu names, open a building's menu after checking that the building exists, buy shop
 * items after a gem check, and block gestures for a time with a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using fortress;
using UnityEngine;
using UnityScript.Lang;
[Serializable]
public class GUICommonJSImpl : fortress.GUICommon.IGUICommonJS
{
	public GUICommonJSImpl()
	{
	}

	public virtual void ToastMsg(string msg, float time)
	{
		MenuMgr.instance.PushMessage(msg, time);
	}

	public virtual void PopMenu(string menuName)
	{
		MenuMgr.instance.PopMenu(menuName);
	}

	public virtual void ForceCompleteCurFte()
	{
		// If there is no manager or no current FTE, the call does nothing.
		NewFteMgrImpl newFteMgrImpl = (NewFteMgrImpl)ServiceLocator.GetNewFteMgr();
		if (newFteMgrImpl != null)
		{
			NewFte getCurrentFte = newFteMgrImpl.GetCurrentFte;
			if (getCurrentFte != null)
			{
				newFteMgrImpl.OnFteDone(getCurrentFte);
			}
		}
	}

	public virtual void RegistNetCallbackListener(string url, Action<bool, HashObject> listener)
	{
		UnityNet.RegistNetCallbackListener(url, listener);
	}

	public virtual bool IsFteNotDone(int fteId)
	{
		NewFteMgrImpl newFteMgrImpl = (NewFteMgrImpl)ServiceLocator.GetNewFteMgr();
		// Returns false when no manager exists, so an id counts as not done only if it is in the
		// manager's doing list.
		return newFteMgrImpl != null && newFteMgrImpl.IsInDoingList(fteId);
	}

	public virtual void PopExistBuildingMenu(int buildingTypeId)
	{
		// The name stays empty for type ids with no case, such as 21 or 22, and then nothing is
		// popped.
		string menuName = string.Empty;
		switch (buildingTypeId)
		{
		case 0:
			menuName = "NewCastleMenu";
			break;
		case 13:
			menuName = "BarrackMenu";
			break;
		case 11:
			menuName = "AcademyBuilding";
			break;
		case 12:
			menuName = "RallyPointBuilding";
			break;
		case 14:
			menuName = "WatchTowerMenu";
			break;
		case 7:
			menuName = "GeneralMenu";
			break;
		case 19:
			menuName = "WallMenu";
			break;
		case 8:
			menuName = "EmbassyMenu";
			break;
		case 20:
		case 24:
			menuName = "MuseumBuilding";
			break;
		case 15:
			// Type 15 maps to BlackSmithMenu only while the gear system is open; otherwise it uses
			// StandardBuilding.
			if (ServiceLocator.GetGearSysController().IsOpenGearSys())
			{
				menuName = "BlackSmithMenu";
			}
			else
			{
				menuName = "StandardBuilding";
			}
			break;
		case 1:
		case 2:
		case 3:
		case 4:
		case 5:
		case 6:
		case 9:
		case 10:
		case 16:
		case 17:
		case 18:
		case 23:
		case 25:
			menuName = "StandardBuilding";
			break;
		}
		if (menuName != string.Empty)
		{
			MenuMgr.instance.PopMenu(menuName);
		}
	}

	public virtual bool CheckHaveBuilding(int buildingTypeId)
	{
		return Building.instance().getPositionForType(buildingTypeId) != -1;
	}

	public virtual void PushCrossWorldEvtMenu()
	{
		EventCenter.getInstance().reqGetEventList(true);
	}

	public virtual void ShowBuildingMenu(int buildingTypeId, int tabIndex)
	{
		int positionForType = Building.instance().getPositionForType(buildingTypeId);
		// A position of -1 means no building of that type exists, and then nothing happens.
		// Otherwise any open menu for that type is popped first, and the building is opened at the
		// found position on the requested tab.
		if (positionForType != -1)
		{
			this.PopExistBuildingMenu(buildingTypeId);
			Building.instance().openStandardBuilding(buildingTypeId, positionForType, "default_transition", tabIndex);
		}
	}

	public virtual void ChangeGems(int change)
	{
		// A negative change subtracts its absolute value, so -50 removes 50 gems; zero goes to
		// AddGems(0).
		if (change < 0)
		{
			Payment.instance().SubtractGems(-change);
		}
		else
		{
			Payment.instance().AddGems(change);
		}
	}

	public virtual bool IsTacticsTroop(int troopId)
	{
		return GDS_Troop.instance().IsTactics(troopId);
	}

	public virtual HashObject GetGameSeed()
	{
		return GameMain.instance().getSeed();
	}

	public virtual void AddItem(int itemId, int num)
	{
		MyItems.instance().AddItem(itemId, num);
	}

	public virtual void OpenMyItemMenu()
	{
		// Switches to MainChrom before pushing the inventory, opening tab 2 with list 4 selected.
		MenuMgr.instance.SwitchMenu("MainChrom", null, "trans_pop");
		MenuMgr menuMgr = MenuMgr.getInstance();
		string menuName = "InventoryMenu";
		Hashtable param = new Hashtable();
		param.Add("selectedTab", 2);
		param.Add("selectedList", 4);
		menuMgr.PushMenu(menuName, param);
	}

	public virtual void PushPaymentMenu()
	{
		MenuMgr.instance.PushPaymentMenu();
	}

	public virtual GUICommon.KnightInfo GetKnightBaseInfo(int knightId)
	{
		// A knight id with no match returns this default-constructed info unchanged.
		GUICommon.KnightInfo result = new GUICommon.KnightInfo();
		Knight knight = GearManager.Instance().GearKnights.GetKnight(knightId);
		if (knight != null)
		{
			int raceId = Datas.instance().getRaceId();
			int cityOrderWithCityId = GameMain.instance().getCityOrderWithCityId(knight.CityID);
			result.knightId = knightId;
			// kId is the knight's Name converted through Global.INT32. The same name also feeds
			// getKnightShowName with the city order and race.
			result.kId = Global.INT32(knight.Name);
			result.showName = GeneralHelper.getKnightShowName(knight.Name, cityOrderWithCityId, raceId);
			result.level = knight.Level;
			result.starLev = knight.Degree;
			result.cityOrder = GameMain.instance().getCityOrderWithCityId(knight.CityID);
			result.generalStatus = General.instance().getGeneralStatus(knight.CityID, knight.KnightID);
		}
		return result;
	}

	public virtual GUICommon.ShopItem GetShopItemInfo(int itemId)
	{
		GUICommon.ShopItem result = new GUICommon.ShopItem();
		result.isExistInShop = Shop.instance.IsItemExistInShop(itemId);
		result.originPrice = Shop.instance.getPriceOfItem(itemId, true);
		result.salePrice = Shop.instance.getPriceOfItem(itemId, false);
		return result;
	}

	public virtual void BuyShopItem(int itemId, int count, Action<int> buySuccess)
	{
		// Uses the sale price (false). For example, price 30 with count 3 gives 90 gems to check.
		// If the check fails, nothing is sent and buySuccess is never called.
		int totalPrice = Shop.instance.getPriceOfItem(itemId, false) * count;
		if (Payment.instance().CheckGems(totalPrice))
		{
			UnityNet.BuyInventory(itemId, count, delegate(HashObject result)
			{
				// Gems and items change only in the success callback, after the server reply,
				// using the total computed before the request.
				Payment.instance().SubtractGems(totalPrice, true);
				MyItems.instance().AddItem(itemId, count);
				if (buySuccess != null)
				{
					buySuccess(itemId);
				}
			}, null);
		}
	}

	public virtual void BlockGestureInput(float duration)
	{
		// The coroutine disables gestures, waits the given seconds and then re-enables them. With
		// overlapping calls, the first to finish turns input back on.
		CoHelper.Instance.StartCo(this._BlockGestureInput(duration));
	}

	private IEnumerator _BlockGestureInput(float duration)
	{
		GestureManager.Instance().Enable = false;
		yield return new WaitForSeconds(duration);
		GestureManager.Instance().Enable = true;
	}
}
