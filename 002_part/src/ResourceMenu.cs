/*
 * Shows a resource overview for the current city: when pushed, it reads the city id from GameMain,
 * fills labels for the city name, population, happiness and tax from Resource, and builds resource
 * rows for the scroll list. GetList rebuilds those rows, and it runs again when an "AddResource"
 * or "Boost_Resource" notification arrives. Init creates menuHead, which Update and DrawBackground
 * both use. OnPopOver destroys the header, sets it to null, and then asks certain menus to
 * refresh. getData builds a single row with the same keys as GetList, except protection.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ResourceMenu:Menu{
    public ScrollList resourceList;
    public Label population;
    public Label idle;
    public Label populationCap;
    public Label happy;
    public Label baseHappy;
    public Label taxRate;
    public Label cityInfo;
    public ResItem itemTemplate;
    public MenuHead menuHead;
    public MenuHead clone_menuHead;
    public SimpleLabel frame;
    public override void Awake(){
        base.Awake();
    }
    public override void Init(){
        resourceList.Init(itemTemplate);
        // menuHead is a new instance cloned from the clone_menuHead template, so the template
        // itself is never drawn or changed. OnPopOver destroys this instance, so Init must run
        // again before the next Update or draw.
        menuHead = (MenuHead)Object.Instantiate(clone_menuHead);
        menuHead.Init();
    }
    /// <summary>
    /// Only the value labels and the list are drawn here. The city text appears through the header
    /// title, and frame is drawn in DrawBackground.
    /// </summary>
    public override void DrawItem(){
        population.Draw();
        idle.Draw();
        populationCap.Draw();
        happy.Draw();
        baseHappy.Draw();
        taxRate.Draw();
        resourceList.Draw();
    }
    public override void Update(){
        menuHead.Update();
        resourceList.Update();
    }
    public override void OnPush(object param){
        base.OnPush(param);
        GetList();
        int curCity = GameMain.instance().getCurCityId();
        HashObject cityinfo = GameMain.instance().GetCityInfo(curCity);
        // The city text is built only when cityInfo converts to true, and the finished text is
        // also set as the header title.
        if(cityInfo){
            string cityName = System.Convert.ToString(cityinfo[fortress.Global.ap+1].Value);
            cityInfo.txt = cityName +" ("+ cityinfo[fortress.Global.ap+2].Value+","+cityinfo[fortress.Global.ap+3].Value+")";
            // If the full text is wider than the label's rect, the name is cut to its first 9
            // characters and "..." is added. A 14-character name becomes 9 characters plus "...".
            // A 5-character name is kept whole but still gets "...".
            if(cityInfo.GetWidth()>cityInfo.rect.width){
                cityName = cityName.Substring(0,Mathf.Min(9,cityName.Length))+"...";
                cityInfo.txt = cityName +" ("+ cityinfo[fortress.Global.ap+2].Value+","+cityinfo[fortress.Global.ap+3].Value+")";
            }
            menuHead.setTitle(cityInfo.txt);
        }
        // The counts are cast to long before NumFormat formats them.
        population.txt = fortress.Data.getArString("Common.Population") + ": " + fortress.Global.NumFormat((long)Resource.instance().populationCount(curCity));
        populationCap.txt = fortress.Data.getArString("ShowPopTooltip.PopLimit") + ": " + fortress.Global.NumFormat((long)Resource.instance().populationCap(curCity));
        idle.txt = fortress.Data.getArString("ShowPopTooltip.IdlePop")+": "+fortress.Global.NumFormat((long)Resource.instance().populationIdle(curCity));
        baseHappy.txt = "<color=#fabc55ff>" + fortress.Data.getArString("Common.BaseHappiness") + ": "+"</color><color=#fffddeff>"+Resource.instance().baseHappiness(curCity)+"%"+"</color>";
        // The happiness line shows the total and then its two parts in brackets. For example, 50,
        // 40 and 10 give "Happiness: 50%(40%+10%)", with the added part in its own colour.
        string addhappy = Resource.instance().happiness2(curCity)+"%";
        happy.txt = string.Format("<color=#fabc55ff>{0}</color><color={1}>{2}</color><color=#fabc55ff>{3}</color>", 
                            fortress.Data.getArString("Common.Happiness") + ": " + Resource.instance().populationHappiness(curCity)+"%"+"("+Resource.instance().happiness1(curCity)+"%"+"+",
                            "#fffddeff",addhappy,")");
        taxRate.txt = fortress.Data.getArString("Common.Tax") + ": " + Resource.instance().taxRate(curCity) + "%";
    }
    /// <summary>
    /// Each row is a Boo hash with the keys ID, owned, product, cap, upkeep and protection. IDs 1
    /// to 4 share foodUpkeep, which is read once before the loop, and they share the protection
    /// count from GetProtCnt.
    /// </summary>
    public virtual void GetList(){
        UnityScript.Lang.Array list= new UnityScript.Lang.Array();
        int curCity = GameMain.instance().getCurCityId();
        long foodUpkeep = Resource.instance()
                                  .GetFoodUpkeep(curCity);
        for (int i = 1; i <= 4; i++){
            object obj = new Boo.Lang.Hash {
                {"ID", i},
                {"owned", Resource.instance().getCountForTypeInSeed(i, curCity)},
                {"product", Resource.instance().getFinalResourceProductivity(curCity, i)}, 
                {"cap", Resource.instance().GetLimitForType(i,curCity)},
                {"upkeep", foodUpkeep},
                {"protection", fortress.Global.NumSimlify(Resource.instance().GetProtCnt(curCity))}
            };
            list.Push(obj);
        }
        // Row ID 0 uses tax revenue as its product, a cap of 0, gold upkeep, and protection for
        // type "19".
        object gold = new Boo.Lang.Hash {{"ID", 0},
                {"owned", Resource.instance().getCountForTypeInSeed(0, curCity)},
                {"product", Resource.instance().TaxRevenue(curCity)},
                {"cap", 0},
                {"upkeep", Resource.instance().GetGoldUpkeep(curCity)},
            {"protection", fortress.Global.NumSimlify(Resource.instance().GetProtCntByType(curCity, "19"))}
            };
        list.Push(gold);

        // Row ID 7 is added only when the current city order is 99, and it reuses foodUpkeep. The
        // list order is 1, 2, 3, 4, 0, then 7 if present.
        if (GameMain.instance() != null && GameMain.instance().getCurCityOrder() == 99){
            object stone = new Boo.Lang.Hash {
                {"ID", 7},
                {"owned", Resource.instance().getCountForTypeInSeed(7, curCity)},
                {"product", Resource.instance().getFinalResourceProductivity(curCity, 7)},
                {"cap", Resource.instance().GetLimitForType(7,curCity)},
                {"upkeep", foodUpkeep},
                {"protection", fortress.Global.NumSimlify(Resource.instance().GetProtCntByType(curCity, "20"))}
            };
            list.Push(stone);
        } 
            // Each call hands a newly built array to the list.
            resourceList.SetData(list);
        
    }
    /// <summary>
    /// A type of 0 gives the gold-shaped row, and any other value gives the general shape. Neither
    /// shape has a protection key.
    /// </summary>
    public virtual Hashtable getData(int type){
        int curCity = GameMain.instance().getCurCityId();
        long foodUpkeep = Resource.instance()
                                  .GetFoodUpkeep(curCity);
        Hashtable data=null;
        if(type!=0){
            data = new Boo.Lang.Hash {
            {"ID", type},
            {"owned", Resource.instance().getCountForTypeInSeed(type, curCity)},
            {"product", Resource.instance().getFinalResourceProductivity(curCity, type)}, 
            {"cap", Resource.instance().GetLimitForType(type,curCity)},
            {"upkeep", foodUpkeep}
            };
        }else{
            data = new Boo.Lang.Hash {{"ID", 0},
            {"owned", Resource.instance().getCountForTypeInSeed(0, curCity)},
            {"product", Resource.instance().TaxRevenue(curCity)},
            {"cap", 0},
            {"upkeep", Resource.instance().GetGoldUpkeep(curCity)}
            };
        }
        
        return data;
    }
    public override void DrawBackground(){
        menuHead.Draw();
        // The header is drawn for every event type, but the background pieces below are drawn only
        // during Repaint.
        if (Event.current.type != EventType.Repaint){return;}
        bgStartY = 90;
        DrawMiddleBg();
        // frameTop is moved to y 85 and keeps its own width and height.
        frameTop.rect = new Rect(0, 85, frameTop.rect.width, frameTop.rect.height);
        frameTop.Draw(true);
        frame.Draw();
    }
    /// <summary>
    /// Both notification types trigger the same full rebuild, and any other type is ignored.
    /// </summary>
    public override void handleNotification(string type, object body){
    switch (type) {
        case "AddResource":
            GetList();
            break;
        case "Boost_Resource":
            GetList();
            break;
    }
  }
    public  override void OnPopOver()
    {
        resourceList.Clear();
        UIObject.TryDestroy(menuHead);
        menuHead = null;
        // The name comes from whatever menu MenuMgr reports as current at this point.
        string curName = MenuMgr.instance.GetCurMenu().GetMenuName();
        Debug.Log("_______________:"+curName);
        Menu menu = MenuMgr.getInstance().GetCurMenu();
        // Only the listed names receive UpdateData. "CreatBuilding" is cast with as and refreshes
        // its sub-container, and any other name leads to no call.
        if ("AcademyBuilding" == curName
            || "BarrackMenu" == curName
            || "NewCastleMenu" == curName
            || "StandardBuilding" == curName
            || "RallyPointBuilding" == curName
            || "WatchTowerMenu" == curName
            || "GeneralMenu" == curName
            || "WallMenu" == curName
            || "EmbassyMenu" == curName
            || "MuseumBuilding" == curName
            || "BlackSmithMenu" == curName
            || "StablesMenu" == curName)
        {
            menu.UpdateData();
        }
        else if ("CreatBuilding" == curName)
        {
            var creatBuilding = menu as CreatBuilding;
            creatBuilding.UpdateSubContainer();
        }
    }
}
