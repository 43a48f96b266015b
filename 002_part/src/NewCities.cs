/*
 * Shows the player's city slots as a scrolling list of NewCitySelectItem rows fed from CityQueue.
 * Each push syncs the queue, rechecks new-city requirements and reloads the rows, and a
 * newcity_requirement notification reloads them again. Update refreshes row data every frame while
 * advancing a time base.
 */
using UnityEngine;

[System.Serializable]
public class NewCities : PopMenu
{
    public ScrollList cityList;
    public NewCitySelectItem cityItem;
    public Label titleLine;
    public double flashtimeBase = 0;

    public override void Init()
    {
        base.Init();

        cityList.Init(cityItem);
        title.txt = fortress.Data.getArString("AdditionalCity.AddCityPopupTitle");
        btnClose.OnClick = new System.Action(() => MenuMgr.instance.PopMenu(""));
    }

    public virtual void SetCityList(UnityScript.Lang.Array data)
    {
        cityList.SetData(data);
    }

    public override void OnPush(object param)
    {
        // Seeds the time base from the game's unix time. updateTimeBase then advances it by frame
        // time, so it stays current without re-reading the clock.
        flashtimeBase = System.Convert.ToDouble(GameMain.unixtime());
        // The queue is synced and requirements rechecked before the list takes its data, so row
        // states reflect current values.
        CityQueue.instance().SyncWithSeed();
        CityQueue.instance().CheckNewCtiyRequirement();
        cityList.SetData(CityQueue.instance().Cities);
    }

    public override void OnPopOver()
    {
        cityList.Clear();
    }

    public virtual void SetCityListData(UnityScript.Lang.Array data)
    {
        cityList.SetData(data);
    }

    public override void DrawItem()
    {
        titleLine.Draw();
        cityList.Draw();
    }

    public override void Update()
    {
        cityList.UpdateData();
        updateTimeBase();
    }

    public override void handleNotification(string type, object body)
    {
        switch (type)
        {
            case "newcity_requirement":
                cityList.SetData(CityQueue.instance().Cities);
                break;
        }
    }

    public virtual void updateTimeBase()
    {
        flashtimeBase += Time.deltaTime;
    }
}
