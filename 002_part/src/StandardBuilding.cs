/*
 * Menu page for a standard building, made of a cloned header that shows the name and prestige
 * values, above a content panel. Init clones the header and loads default textures. OnPush places
 * the content at y 90 and fills the header and content from the pushed building info. OnPopOver
 * clears the content and destroys the header, so Init has to run again before the next push. On a
 * building_progress_complete notification, the page closes if the element is level 0 on its own
 * slot; otherwise it reloads its building's info.
 */
using Boo.Lang;
using Boo.Lang.Runtime;
using System;
using UnityEngine;
using UnityScript.Lang;
[Serializable]
public class StandardBuilding : Menu
{
    protected MenuHead menuHead;
    public MenuHead clone_menuHead;
    public StandardBuildingContent buildingContent;
    public Building.BuildingInfo buildInfo;
    protected int oldY;

    public override void DrawBackground()
    {
        menuHead.Draw();
        // The middle background starts at 90, the same y that OnPush gives the content below the
        // header.
        bgStartY = 90;
        DrawMiddleBg();
        if (frameTop.spt != null)
        {
            frameTop.rect = new Rect(0, 0x56, frameTop.rect.width, frameTop.rect.height);
            frameTop.Draw(true);
        }
    }

    public override void DrawItem()
    {
        buildingContent.Draw();
    }

    public override void handleNotification(string type, object body)
    {
        string name = type;
        if ((name != null) && (name == "building_progress_complete"))
        {
            handleComplete(body as BuildingQueueMgr.QueueElement);
        }
    }

    protected virtual void handleComplete(BuildingQueueMgr.QueueElement qItem)
    {
        if (!((null == buildInfo) || (null == qItem)))
        {
            // A level-0 completion on this slot closes the menu. Any other completion, including
            // one on another slot, reloads this building's info by slot and type.
            if ((qItem.level == 0) && (qItem.slotId == this.buildInfo.slotId))
            {
                this.close();
            }
            else
            {
                UpdateData(Building.instance().buildingInfo(this.buildInfo.slotId, this.buildInfo.typeId));
            }
        }
    }

    public override void Init()
    {
        menuHead = UnityEngine.Object.Instantiate(clone_menuHead) as MenuHead;
        menuHead.Init();
        // The wood background and the metal frame top are loaded only if none was set beforehand.
        if (!background)
        {
            background = (Texture2D) TextureMgr.instance().LoadTexture("Textures/UI/background/ui_bg_wood");
        }
        if (frameTop.spt == null)
        {
            frameTop.spt = TextureMgr.instance().BackgroundSpt();
            frameTop.rect = frameTop.spt.GetTileRect("frame_metal_top");
            frameTop.name = "frame_metal_top";
        }
        buildingContent.rotation = rotation;
        buildingContent.Init();
    }

    public override void OnPop()
    {
        base.OnPop();
        buildingContent.rect.y = 150f;
    }

    public override void OnPopOver()
    {
        buildingContent.Clear();
        UIObject.TryDestroy(menuHead);
        menuHead = null;
    }

    public override void OnPush(object param)
    {
        base.OnPush(param);
        oldY = (int) buildingContent.rect.y;
        rect.y = 0f;
        // The content sits at 90 while the page is shown, and OnPop moves it to 150.
        buildingContent.rect.y = 90f;
        menuHead.updateGold();
        UpdateData(param);
    }

    public override void Start()
    {
        base.Start();
    }

    public override void UpdateData()
    {
        UpdateData(Building.instance().buildingInfo(buildInfo.slotId, buildInfo.typeId));
    }

    public virtual void UpdateData(object param)
    {
        // param is expected to be a Building.BuildingInfo, because buildInfo's fields are read
        // right after this cast.
        buildInfo = param as Building.BuildingInfo;
        buildingContent.UpdateData(param);
        // The title uses the prestige level and prestige looked up from the building's type and
        // current level, instead of curLevel directly.
        HashObject prestigeData = GDS_Building.instance().getPrestigeDataFromRealLv(buildInfo.typeId, buildInfo.curLevel);
        menuHead.setTitle(buildInfo.buildName, RuntimeServices.UnboxInt32(prestigeData["level"].Value), RuntimeServices.UnboxInt32(prestigeData["prestige"].Value));
    }

    public override void Update()
    {
        menuHead.Update();
        buildingContent.Update();
    }
}
