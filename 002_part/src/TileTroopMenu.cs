/*
 * Shows the troops on a map tile as a scrollable list, with an empty-state label when there are
 * none. Each TileTroopItem row shows a troop's general, player and origin, and a select button
 * only when the troop can be recalled. The menu registers itself as the list's item delegate and
 * implements handleItemAction, which pushes a march-info view onto its navigator. When that view
 * is popped, popedFunc drops the troop from the shared troopList if it was flagged for removal.
 * Init must run before OnPush, because OnPush relies on the navigator and the troops root that
 * Init sets up.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class TileTroopItem : ListItem
{
    public Label bgLabel;
    public Label generalLabel;
    public Label allianceLabel;
    public Label fromLabel;
	public GeneralIcon genIcon;
	
	/// <summary>
	/// Kept so that onSelected hands the exact row object back to the handler.
	/// </summary>
	private object data;
	
	public TileTroopItem()
	{
		
	}
	
	public override void Init()
	{
        genIcon.Init();
    }

	public override void SetRowData(object data)
	{
		this.data = data;
		Attack.TileTroopInfo info = data as Attack.TileTroopInfo;
		// The origin city sequence is read as an integer and used as the city count for both the
		// general's name and the icon.
		int cityCount = fortress.Global.INT32(info.fromCitySequence);
		generalLabel.txt = fortress.Data.getArString("Common.General") + ": " + GeneralHelper.getKnightShowName(info.general, cityCount, info.race);
		allianceLabel.txt = fortress.Data.getArString("Common.Player") + ": " + info.alliance;
		fromLabel.txt = fortress.Data.getArString("Common.From") + ": " + info.from;
        genIcon.InitKnightData(info.general, cityCount, info.race, info.star);
        genIcon.DrawTileByGraphics = false;

        // A troop that cannot be recalled gets a button that is both disabled and hidden, so the
        // row cannot be clicked.
        if (info.canRecall)
        {
            btnSelect.SetDisabled(false);
            btnSelect.SetVisible(true);
        }
        else
        {
            btnSelect.SetDisabled(true);
            btnSelect.SetVisible(false);
        }
		btnSelect.OnClick = onSelected;
		
	}
	
	
	protected virtual void onSelected(object cp)
	{
		// The action string is empty, so the handler can tell rows apart only by the data object.
		if(this.handlerDelegate != null)
			this.handlerDelegate.handleItemAction(string.Empty, data);
	}


    public override int Draw()
	{
		GUI.BeginGroup(rect);
			bgLabel.Draw();
			genIcon.Draw();
			generalLabel.Draw();
			allianceLabel.Draw();
			fromLabel.Draw();
			btnSelect.Draw();
		GUI.EndGroup();
		return 0;
	}
}

[Serializable]
public class TileTroopMenu : PopMenu, IEventHandler
{
    public Label separateLine1;
    public Label separateLine2;
    public ComposedUIObj troops;
    public Label troopEmpty;
    public ScrollList list;
    public ListItem listItem;
    public RallyMarchInfo marchInfo;

    private NavigatorController nc = new NavigatorController();


    protected TileInfoPopUp.TileTroopMenuParam tileTroopMenuParam;
    

    public override void Init()
    {
        base.Init();
        // The troops composite holds both the list and the empty label, and only one of them is
        // visible at a time.
        troops.component = new UIObject[] { list, troopEmpty };
        troopEmpty.txt = fortress.Data.getArString("March.NO_MoveMent");
        list.Init(listItem);
        list.itemDelegate = this;
        nc.Init();
        nc.soundOn = false;
        // Runs each time the navigator pops, such as when leaving the march-info view.
        nc.popedFunc = popedFunc;
        nc.push(troops);

        marchInfo.Init(nc);
    }

    public override void OnPush(object param)
    {
        tileTroopMenuParam = param as TileInfoPopUp.TileTroopMenuParam;
        title.txt = tileTroopMenuParam.title;
        if (tileTroopMenuParam.troopList != null && tileTroopMenuParam.troopList.length > 0)
        {
            list.SetData(tileTroopMenuParam.troopList);
            list.SetVisible(true);
            troopEmpty.SetVisible(false);
        }
        else
        {
            list.SetVisible(false);
            troopEmpty.SetVisible(true);
        }

        // Resets to the root so that reopening the menu starts on the troop list and not on an old
        // march-info screen.
        nc.pop2Root();
        nc.switchRootUI(troops);
    }

    public override void FixedUpdate()
    {
        nc.u_FixedUpdate();
    }

    public override void Update()
    {
        nc.u_Update();
    }

    public override void DrawItem()
    {
        separateLine1.Draw();
        nc.DrawItems();
        separateLine2.Draw();
    }

    public override void handleItemAction(string action, object param)
    {
        nc.push(marchInfo);
        marchInfo.showMarchInfo(param);
    }

    protected virtual void popedFunc(NavigatorController nc)
    {
        Attack.TileTroopInfo t = marchInfo.getTileTroopInfo();
        // Only the first entry equal to the troop is removed. ResetPos runs before SetData so that
        // the refreshed list starts from its top.
        if(t != null && t.c_willBeRemoved)
        {
            UnityScript.Lang.Array ts = tileTroopMenuParam.troopList;
            for (int i=0; i<ts.length; i++)
            {
                if (object.Equals(ts[i], t))
                {
                    ts.RemoveAt(i);
                    list.ResetPos();
                    list.SetData(tileTroopMenuParam.troopList);
                    break;
                }
            }

            // Visibility is recomputed even when no match was found, so an empty troopList still
            // shows the empty label.
            if (tileTroopMenuParam.troopList.length > 0)
            {
                list.SetVisible(true);
                troopEmpty.SetVisible(false);
            }
            else
            {
                list.SetVisible(false);
                troopEmpty.SetVisible(true);
            }
        }
    }

    public override void OnPopOver()
    {
        list.Clear();
        nc.clear();
        marchInfo.Clear();
    }
}
