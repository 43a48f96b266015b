/*
 * Shows the details of one incoming attack: target, attacker and race, alliance, army size,
 * general level, an arrival countdown, and lists of the enemy's research and troops. Awake runs
 * Init once, which wires the back button, nests the labels into post, post and the list parts into
 * detail, and detail into the scroll view. OnPush takes an AttackInfo, fills the text, rebuilds
 * both lists, stacks the widgets top to bottom and resizes the scroll content. Update redraws the
 * countdown each frame, handleNotification swaps in the Watchtower's current copy of the same
 * march, and OnPop and Clear release the list rows.
 */
using System;
using fortress;

[Serializable]
public class ComingAttackDetail : SubMenu {


    /// <summary>
    /// Set by OnPush; Update and handleNotification read it, so they rely on OnPush having run
    /// first.
    /// </summary>
    public AttackInfo attackInfo;
    public UIList techList;
    public UIList troopList;

    public Label target;
    public Label arrivalTime;
    public Label alliance;
    public Label armySize;
    public Label attacker;
    public Label generalLevel;

    public Label targetContent;
    public Label arrivalTimeContent;
    public Label allianceContent;
    public Label attackerRace;
    public Label armySizeContent;
    public Label attackerContent;
    public Label generalLevelContent;

    public Label enemyResearch;
    public Label enemyTroop;
    /// <summary>
    /// Rebuilt on every OnPush with one clone of troopItem per troop, or a single clone when there
    /// are no troops.
    /// </summary>
    public ListItem[] troopItems;
    public ListItem troopItem;
    /// <summary>
    /// The array length comes from the serialized field, and Init fills each slot once with a clone
    /// of techItem. OnPush indexes it by tech position, so an attack must not carry more techs than
    /// this length.
    /// </summary>
    public ListItem[] techItems;
    public ListItem techItem;

    public ComposedUIObj post;
    public ScrollView scrollView;
    public ComposedUIObj detail;

    public Label l_bg;
    public Label line1;
    public Label line2;
    public Label techBg;
    public Label troopBg1;
    public Label troopBg2;
    public Label troopBg3;
    public Label troopBg4;

    public Label noTech;
    public Label noTroop;

    public override void Awake()
    {
        base.Awake();
        this.Init();
    }
    public override void Init()
    {
        techList.Init();
        troopList.Init();

        techList.growDown = true;
        troopList.growDown = true;

        // Back pops this view through the WatchTowerMenu that owns it.
        this.btnBack.OnClick = new Action<object>((object parram) =>
        {
            WatchTowerMenu menu = MenuMgr.instance.GetMenu("WatchTowerMenu") as WatchTowerMenu;
            menu.PopSubMenu();
        });

        this.title.txt = fortress.Data.getArString("WatchTower.IncomingAttacks");

        post.component = new Label[]{
            l_bg,
            target,targetContent,
            arrivalTime,arrivalTimeContent,
            attacker,attackerRace,attackerContent,
            alliance,allianceContent,
            armySize,armySizeContent,
            generalLevel,generalLevelContent
        };

        detail.component = new UIObject[]{
            post, 
            line1,
            techBg,noTech,techList,
            line2, 
            troopBg1,noTroop, 
            troopBg2, troopBg3, troopBg4,
            troopList,
            enemyResearch,
            enemyTroop
        };

        scrollView.component = new ComposedUIObj[] { detail };

        generalLevel.txt = Data.getArString("WatchTower.GeneralLevel");
        armySize.txt = Data.getArString("WatchTower.ArmySize");
        target.txt = Data.getArString("Common.Target");
        attacker.txt = Data.getArString("Common.Attacker");
        alliance.txt = Data.getArString("Common.Alliance");
        arrivalTime.txt = Data.getArString("Common.Arrival");

        // Tech rows are cloned only here and reused on every push, unlike troop rows, which OnPush
        // clones again each time.
        for (var i = 0; i < techItems.Length; i++)
        {
            techItems[i] = Instantiate(techItem) as ListItem;
        }

        noTech.txt = Data.getArString("WatchTower.UpgradeMsg");
        noTroop.txt = Data.getArString("WatchTower.UpgradeMsg");
    }

    public override void OnPush(System.Object param)
    {
        techList.Clear();
        troopList.Clear();

        // One localized message fills every missing field: army size, general level, arrival time
        // and the empty tech and troop lists.
        string noArmsInfos = Data.getArString("WatchTower.UpgradeMsg");
        attackInfo = param as AttackInfo;

        targetContent.txt = attackInfo.getTargetName();
        attackerContent.txt = attackInfo.attackerName;

        attackerRace.mystyle.normal.background = fortress.TextureConfig.instance().LoadLocalRaceTexture("icon_Race40", attackInfo.race);
        allianceContent.txt = attackInfo.allianceName;

        // An empty armySize string means it is unknown; any other string is shown as it is.
        if (attackInfo.armySize != "")
        {
            armySizeContent.txt = "" + attackInfo.armySize;
        }
        else
        {
            armySizeContent.txt = noArmsInfos;
        }

        // A general level of 0 or below counts as unknown.
        if (attackInfo.generalLevel > 0)
        {
            generalLevelContent.txt = "" + attackInfo.generalLevel;
        }
        else
        {
            generalLevelContent.txt = noArmsInfos;
        }

        // When showTime is true this field is left alone, because Update rewrites it every frame
        // with the countdown.
        if (!attackInfo.showTime)
        {
            arrivalTimeContent.txt = noArmsInfos;
        }

        // Layout runs top to bottom, with each y taken from the element above it plus a small gap,
        // so these assignments must stay in this order.
        enemyResearch.rect.y = line1.rect.yMax + 10;
        enemyResearch.txt = fortress.Data.getArString("WatchTower.EnemyResearch");
        techList.rect.y = techBg.rect.y + 5;
        // Each tech reuses a pre-cloned row; its icon is a research-sheet tile found from "timg_"
        // plus the tech id.
        for (var i = 0; i < attackInfo.techs.length; i++)
        {
            techItems[i].title.txt = (attackInfo.techs[i] as TechVO).name;
            techItems[i].description.txt = "" + (attackInfo.techs[i] as TechVO).level;
            techList.AddItem(techItems[i]);
            techItems[i].icon.useTile = true;
            techItems[i].icon.tile.spt = TextureMgr.instance().ResearchSpt();
            techItems[i].icon.tile.name = TextureConfig.instance().LoadTileNameFromSetting("timg_" + (attackInfo.techs[i] as TechVO).tid, TextureType.RESEARCH);
        }
        // With no techs, hidden row 0 is still added so the list has one entry while the noTech
        // message shows.
        if (attackInfo.techs.length == 0)
        {
            techList.AddItem(techItems[0]);
            techItems[0].SetVisible(false);
            noTech.SetVisible(true);
        }
        else
        {
            noTech.SetVisible(false);
            techItems[0].SetVisible(true);
        }

        // This reads techList.rect.yMax after the rows are added, so line2 and everything below it
        // follow the filled tech list.
        line2.rect.y = techList.rect.yMax + 5;
        enemyTroop.rect.y = line2.rect.yMax + 5;
        enemyTroop.txt = Data.getArString("Common.Troops");
        troopBg1.rect.y = enemyTroop.rect.yMax + 5;
        troopList.rect.y = troopBg1.rect.y + 5;
        troopBg2.rect.y = troopBg1.rect.yMax;
        troopBg3.rect.y = troopBg2.rect.yMax;
        troopBg4.rect.y = troopBg3.rect.yMax;

        // The array gets at least one slot, so the empty case below has a row 0 to hide.
        if (attackInfo.troops.length > 0)
        {
            troopItems = new ListItem[attackInfo.troops.length];
        }
        else
        {
            troopItems = new ListItem[1];
        }
        for (var i = 0; i < troopItems.Length; i++)
        {
            troopItems[i] = Instantiate(troopItem) as ListItem;
        }
        for (var i = 0; i < attackInfo.troops.length; i++)
        {
            Barracks.TroopInfo info = attackInfo.troops[i] as Barracks.TroopInfo;
            ListItem item = troopItems[i];
            // The title becomes the troop name followed by ": ", and the description holds the
            // text shown beside it.
            item.title.txt = "" + info.troopName + ": ";
            item.description.txt = info.description;
            item.icon.useTile = true;
            item.icon.tile.spt = TextureMgr.instance().UnitSpt();
            // Unit icons are picked by "ui_" plus the type id, resolved for the attacker's race.
            item.icon.tile.name = TextureConfig.instance().InitTileName("ui_" + info.typeId, attackInfo.race);

            troopList.AddItem(item);
        }
        if (attackInfo.troops.length == 0)
        {
            troopList.AddItem(troopItems[0]);
            noTroop.SetVisible(true);
            troopItems[0].SetVisible(false);
        }
        else
        {
            noTroop.SetVisible(false);
            troopItems[0].SetVisible(true);
        }

        // Each background covers about five rows. For example, 7 troops show troopBg2 only, 12
        // show troopBg2 and troopBg3, and 16 or more show all four. No troops still counts as 1
        // because of the hidden placeholder, so only troopBg1 shows.
        if (troopList.GetItemsCnt() <= 5)
        {
            troopBg2.SetVisible(false);
            troopBg3.SetVisible(false);
            troopBg4.SetVisible(false);
        }
        else if (troopList.GetItemsCnt() <= 10)
        {
            troopBg2.SetVisible(true);
            troopBg3.SetVisible(false);
            troopBg4.SetVisible(false);
        }
        else if (troopList.GetItemsCnt() <= 15)
        {
            troopBg2.SetVisible(true);
            troopBg3.SetVisible(true);
            troopBg4.SetVisible(false);
        }
        else
        {
            troopBg2.SetVisible(true);
            troopBg3.SetVisible(true);
            troopBg4.SetVisible(true);
        }

        // The content ends at the bottom of the troop list. AutoLayout then MoveToTop recompute
        // the scroll range and reset the position for the new attack.
        detail.rect.height = troopList.rect.yMax;
        scrollView.AutoLayout();
        scrollView.MoveToTop();
    }

    public override void DrawItem()
    {
        btnBack.Draw();
        title.Draw();
        scrollView.Draw();
    }

    public override void OnPop()
    {
        // This only empties the lists; Clear is the step that destroys the row instances.
        troopList.Clear();
        techList.Clear();
       
    }

    public override void Update()
    {
        // timeRemaining is read every frame and formatted by Global.timeFormatStr.
        long time = attackInfo.timeRemaining;

        if (attackInfo.showTime)
        {
            arrivalTimeContent.txt = "" + fortress.Global.timeFormatStr(time);
        }

        scrollView.Update();
    }

    public override void handleNotification(string type, System.Object body)
    {
        // type and body are ignored, so any notification refreshes by march key. If the march is
        // no longer listed, the old info stays and its countdown is set to zero.
        var info = Watchtower.instance().FindAttackItem(attackInfo.marchKey);
        if (info == null)
        {
            attackInfo.timeRemaining = 0;
            return;
        }
        attackInfo = info;
    }

    public override void Clear()
    {
        troopList.Clear();
        techList.Clear();

        // Each clone is destroyed and its slot set to null.
        for (int i = 0; i < techItems.Length; i++)
        {
            UIObject.TryDestroy(techItems[i]);
            techItems[i] = null;
        }

        for (int i = 0; i < troopItems.Length; i++)
        {
            UIObject.TryDestroy(troopItems[i]);
            troopItems[i] = null;
        }
    }
}
