// The engine's part for prefabs, done by the host: no prefab files ship, so what a menu's prefab holds
// is built in code when the game loads it (EngineHost.PrefabBuilder). The object holds the menu class,
// and each empty GUI part the menu names (a public or [SerializeField] field of a UIObject type) gets a
// component of that type on the same object, as the prefab holds its labels and buttons. A widget-UI
// prefab (Prefabs/NGUI/, and the tutorial's Prefabs/menu/NewFteNGUI/) holds its pane's class with each
// widget part on a child object (Parts). The city's prefabs (Prefabs/LakeTown/) are the city level's
// (Scenes.CityPrefab); the race choice's prefab is built for the prelude (ChooseRace).
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using fortress.Views.Common;
using fortress.Views.CardFlipGame;
using fortress.ShootGame;
using Assets.Script.fortress.Views.ChooseRace;
using UnityEngine;

namespace GameHost {
    public static partial class Prefabs {
        static readonly Assembly game = typeof(UIObject).Assembly;

        // Makes Resources.Load build menu prefabs.
        public static void Install() => EngineHost.PrefabBuilder = Build;

        // "Prefabs/menu/Embassy/EmbassyMenu": a prefab-like object (outside the scene, copied by
        // Instantiate) holding the class that MenuMgr's prefabs table names for "menu/Embassy/EmbassyMenu",
        // or else the class named as the path's last segment; null (a blank placeholder) when there is none.
        public static GameObject Build(string path) {
            if (Scenes.CityPrefab(path) is GameObject city) return city;
            string key = path.StartsWith("Prefabs/") ? path.Substring("Prefabs/".Length) : path;
            string name = key.Substring(key.LastIndexOf('/') + 1);
            if (key.StartsWith("NGUI/") || key.StartsWith("menu/NewFteNGUI/")) return BuildPane(name);
            if (MenuPanes.TryGetValue(TableName(key) ?? name, out string paneName)) return BuildPaneMenu(name, paneName);
            // (An event detail's part for a player not yet ranked, EventDetailRankIneligible, holds the part's class in another look.)
            Type type = ComponentType(TableName(key)) ?? ComponentType(name) ?? ComponentType(name.EndsWith("Ineligible") ? name.Substring(0, name.Length - 10) : null);
            if (type == null) return null;
            GameObject go = EngineHost.CreatePrefab(name);
            Component menu = go.AddComponent(type);
            Wire(go, menu, 0);
            // A menu covers the screen (MenuMgr pops a menu with an empty rect).
            if (menu is Menu m && m.rect.width == 0) m.rect = new Rect(0, 0, 640, 960);
            Place(menu);
            // Its close button has its picture (a blank placeholder), whose size some menus' layout reads.
            if (menu is Menu c && c.btnClose != null && c.btnClose.mystyle.normal.background == null)
                c.btnClose.mystyle.normal.background = new Texture2D(100, 100) { name = "btnClose" };
            // The panes menu puts each pane under a copy of its collider prefab, whose UIPanel orders the panes.
            if (menu is NGUIMenuPanesMenu)
                typeof(NGUIMenuPanesMenu).GetField("prefabCollider", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(menu, Prefab("prefabCollider", typeof(UIPanel)));
            return go;
        }

        // "Prefabs/NGUI/ConfirmDialogCS": the pane (or widget item) of the class the last segment names
        // (NGUIMenuPaneNameMap names each pane's class), with its widget parts. A content pane that is no
        // NGUIMenuPane (KnightSkillUnlockPane) sits on a child of an NGUIPopMenuPane frame, which the panes
        // menu opens and which is the pane's popMenuPane; an item of a list (NGUIItem: a troop's row to turn into souls)
        // holds its game's own parts too (its slider); null (a blank placeholder) when no class has the name.
        static GameObject BuildPane(string name) {
            // The tutorial's overlay: its render with the overlay camera and the collider that masks the screen.
            if (name == "NewFteNGUIRender") {
                GameObject render = EngineHost.CreatePrefab(name);
                render.AddComponent<NewFteRender>();
                Child(render, "Camera").AddComponent<Camera>();
                Child(render, "ScreenMask").AddComponent<BoxCollider>();
                return render;
            }
            Type type = game.GetTypes().FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);
            if (type == null) return null;
            GameObject go = EngineHost.CreatePrefab(name);
            if (typeof(NGUIPaneBase).IsAssignableFrom(type) && !typeof(NGUIMenuPane).IsAssignableFrom(type)) {
                var frame = go.AddComponent<NGUIPopMenuPane>();
                // The frame's show and hide animation (its tweens are looks: none), which puts its hiding off to a later frame.
                frame.animationCom = go.AddComponent<NGUIPaneAnimationCom>();
                GameObject content = Child(go, name);
                Component pane = content.AddComponent(type);
                typeof(NGUIPopMenuPane).GetField("contentPane", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(frame, pane);
                Parts(go, frame);
                Parts(content, pane);
            } else if (OwnPanes.Contains(name)) OwnParts(go, go.AddComponent(type), 0);
            else if (typeof(NGUIItem).IsAssignableFrom(type) && !typeof(NGUIPaneBase).IsAssignableFrom(type)) OwnParts(go, go.AddComponent(type), 1);
            else Parts(go, go.AddComponent(type));
            // A pane with the widget menu's head (its title, gems and home button): the memory game's, a knight's skills, the world boss's, the battle's replay,
            // the world merge's and its rules'.
            if (name == "CardFlipGameMainPane" || name == "SkillLearningMenuPane" || name == "WorldBossMenuPane" || name == "AllianceReplayMenuPaneImpl" || name == "WorldMergeMainPane" || name == "WorldMergeInfoPane") go.GetComponent<NGUIMenuPane>().haveMenuHead = true;
            if (go.GetComponent<AllianceReplayMenuPaneImpl>() is AllianceReplayMenuPaneImpl replay) Replay(replay.prefabObject);
            if (go.GetComponent<ShootGameMenuPane>() != null) ShootGame(go.GetComponentInChildren<ShootGameMenu>());
            if (name == "SkillLearningMenuPane") SkillLearning(go.GetComponentInChildren<fortress.Views.GeneralSkill.SkillLearning.SkillLearningView>());
            // A confirmation's OK and Cancel buttons answer it, an error pop-up's OK closes it, as their prefabs wire them.
            if (go.GetComponent<ConfirmDialogCS>() is ConfirmDialogCS confirm) {
                ((UIButton)F(confirm, "okBtn")).onClick.Add(new EventDelegate(confirm, "ClickOK"));
                ((UIButton)F(confirm, "cancelBtn")).onClick.Add(new EventDelegate(confirm, "ClickCancel"));
            }
            if (go.GetComponent<ErrorPopCS>() is ErrorPopCS error) ((UIButton)F(error, "okBtn")).onClick.Add(new EventDelegate(error, "ClickOK"));
            // A mystery offer's chest is bought by its row's buy button, as its prefab joins it.
            if (go.GetComponent<fortress.OfferTool.MysteryOffer>() is fortress.OfferTool.MysteryOffer offer) {
                var chest = (MonoBehaviour)F(F(offer, "list"), "itemPrefab");
                ((UIButton)F(chest, "buy")).onClick.Add(new EventDelegate(chest, "BuyItem"));
            }
            // A mystery offer and the gem shop are closed by their close button, as their prefabs join it.
            if ((go.GetComponent<fortress.OfferTool.MysteryOffer>() ?? (MonoBehaviour)go.GetComponent<fortress.Payments.PaymentMenuCS>()) is MonoBehaviour closes)
                Child(go, "btnClose").AddComponent<UIButton>().onClick.Add(new EventDelegate(closes, "CloseWindow"));
            // The world merge, as its prefab: its source world's confirmation hidden till a world is chosen, and its OK button; the pane
            // hiding at once (its rules button pops it and pushes the rules in one go); the rules button.
            if (name == "WorldMergeMainPane") {
                var mergePane = go.GetComponent<fortress.WorldMerge.WorldMergeMainPane>();
                var worldConfirm = (Component)F(mergePane, "selectWorldConfirmPopup");
                worldConfirm.gameObject.SetActive(false);
                mergePane.animationCom = null;
                ((Component)F(mergePane, "btnReadMe")).gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(mergePane, "OnClickReadMe"));
                var ok = Child(worldConfirm.gameObject, "btnOk").AddComponent<UIButton>();
                ok.onClick.Add(new EventDelegate((MonoBehaviour)worldConfirm, "OnOk"));
                Words(Child(ok.gameObject, "label").AddComponent<UILabel>(), "Common.OK_Button");
            }
            // The world boss's ranking pages by its First, Previous, Next and Last buttons, as its prefab joins them, and by the page
            // typed into its field (which takes a tap and digits only); its message lines' list has its label; its score
            // and buy-an-attack windows start hidden (their openers show them), and so does the confirmation of a cheer that replaces
            // the bonus in force, with its words and its OK and Cancel buttons. Its wheel's eight places of sectors, each turned to its
            // slice, and the sector it copies into them, a prefab of its own, with its bonus kinds' colours; its top speed a turn of 30
            // degrees a frame, its slowing's step (at the class's 100 the stop, measured a frame late, overshoots the sector).
            if (name == "WorldBossMenuPane") {
                var controller = go.GetComponent<fortress.WorldBoss.WorldBossMenuPane>().myController;
                var view = controller.view;
                view.roulette.transForSectors = Enumerable.Range(0, 8).Select(i => Child(view.roulette.wheelObj, "sector" + i).transform).ToArray();
                for (int i = 0; i < 8; i++) view.roulette.transForSectors[i].localRotation = Quaternion.Euler(0, 0, -22.5f - 45 * i);
                view.roulette.maxSpeed = 30;
                var sector = view.roulette.originSector;
                sector.transform.parent = null;
                (sector.color_attack, sector.color_life, sector.color_deAttack, sector.color_deLife) = (Color.red, Color.green, Color.yellow, Color.cyan);
                GameObject replace = view.confirmWindow_replaceBuff.gameObject;
                replace.SetActive(false);
                Words(Child(replace, "lbDescription").AddComponent<UILabel>(), "WorldBoss.ReplaceBuffDesc");
                foreach (var (button, method, key) in new[] { ("btnOK", "ConfirmReplaceBuff", "Common.OK_Button"), ("btnCancel", "CancelReplaceBuff", "Common.Cancel") }) {
                    var b = Child(replace, button).AddComponent<UIButton>();
                    b.onClick.Add(new EventDelegate(controller, method));
                    Words(Child(b.gameObject, "label").AddComponent<UILabel>(), key);
                }
                var board = view.leaderBoard;
                foreach (var (button, method) in new[] { (board.btnGotoFirstPages, "GotoFirstPage"), (board.btnPreviousPage, "GotoPreviousPage"), (board.btnNextPage, "GotoNextPage"), (board.btnGotoLastPage, "GoToLastPage") })
                    button.onClick.Add(new EventDelegate(board, method));
                UIEventListener.Get(board.inputPage.gameObject);
                board.inputPage.validation = UIInput.Validation.Integer;
                board.inputPage.onSubmit.Add(new EventDelegate(board, "OnGotoPageButtonClick"));
                view.combatScore.gameObject.SetActive(false);
                view.confirmWindow_payChance.gameObject.SetActive(false);
                view.bossMessage.textList.gameObject.AddComponent<UILabel>();
            }
            // The world merge's rules: its tab view's two tabs, the rules' page (its text as its prefab's) and the plans' schedule (its
            // list's rows on its table), which shows first (it lays its rows out while shown).
            if (go.GetComponent<fortress.WorldMerge.WorldMergeInfoPane>() is fortress.WorldMerge.WorldMergeInfoPane info) {
                var tabs = Child(go, "tabView").AddComponent<TabViewController>();
                Field(info, "tabView").SetValue(info, tabs);
                var schedule = Child(tabs.gameObject, "schedule").AddComponent<fortress.WorldMerge.WorldMergeSchedulePane>();
                OwnParts(schedule.gameObject, schedule, 0);
                var list = (Component)F(schedule, "listMergeSchedule");
                Field(list, "widgetContainer").SetValue(list, F(schedule, "table"));
                ((Component)F(schedule, "table")).transform.parent = list.transform;
                tabs.contentPanes = new NGUIPaneBase[] { Child(tabs.gameObject, "rules").AddComponent<fortress.WorldMerge.WorldMergeInstructionPane>(), schedule };
                Words(Child(tabs.contentPanes[0].gameObject, "labelRules").AddComponent<UILabel>(), "WorldMerge.Rules");
                tabs.tabButtons = new[] { ("tabRules", "EventCenter.Rules"), ("tabSchedule", "WorldMerge.Schedule") }.Select(tab => {
                    GameObject button = Child(tabs.gameObject, tab.Item1);
                    button.AddComponent<UIButton>();
                    Words(Child(button, "label").AddComponent<UILabel>(), tab.Item2);
                    return button.AddComponent<TabViewBtnCtrl>();
                }).ToArray();
                tabs.defaultTabIndex = 1;
            }
            // The buy pop-up's button buys, as its prefab joins it.
            if (go.GetComponent<fortress.Views.Common.BuyItemPop>() is fortress.Views.Common.BuyItemPop pop) ((UIButton)F(pop, "btnBuy")).onClick.Add(new EventDelegate(pop, "BuyItem"));
            return go;
        }

        // The shooting game (the gamble's event, ShootGameMenuPane's own part): its effects on its object, three
        // places for the chests; the chest and the arrow it copies are prefabs of their own; a chest takes a tap on
        // its button (OnChestClicked), the prize's panel's buttons play again or close the game, and so does its close button, as its prefab wires them.
        static void ShootGame(ShootGameMenu menu) {
            menu.gameObject.AddComponent<ShootGameEffect>();
            menu.transForChests = Enumerable.Range(1, 3).Select(i => Child(menu.gameObject, "chestPlace" + i).transform).ToArray();
            menu.originChest.transform.parent = menu.bow.originArrow.transform.parent = null;
            menu.originChest.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(menu.originChest, "OnChestClicked"));
            var prize = (ShootGameRewardMenu)typeof(ShootGameMenu).GetField("rewardInfoMenu", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu);
            prize.btnContinuePlay.onClick.Add(new EventDelegate(menu, "CloseRewardInfoMenu"));
            prize.btnCannotPlay.onClick.Add(new EventDelegate(menu, "CloseSelf"));
            Child(menu.gameObject, "btnClose").AddComponent<UIButton>().onClick.Add(new EventDelegate(menu, "CloseSelf"));
        }

        // The battle's replay that the replay pane copies (its model): its view with the sides' places, the wall's and the
        // vehicle's figures, a troop's figure to copy and the log's label, and the state machine that plays it (ReplayFsm);
        // each figure has its own, which logs its fall (ReplayFigureFsm).
        static void Replay(GameObject replay) {
            var view = replay.AddComponent<fortress.Views.AllianceWar.Replay.ReplayView>();
            Parts(replay, view);
            foreach (var figure in new[] { "citywallGameobject", "vehicleGameobject" }.Select(f => Child((GameObject)F(view, f), "figure")
                .AddComponent<fortress.Views.AllianceWar.Replay.EntityWidget>()).Append((fortress.Views.AllianceWar.Replay.EntityWidget)F(view, "troopPrefab"))) {
                figure.gameObject.AddComponent<PlayMakerFSM>();
                figure.gameObject.AddComponent<ReplayFigureFsm>();
            }
            // A troop's figure shows its name to a dozen letters.
            Field(F(view, "troopPrefab"), "nameLength").SetValue(F(view, "troopPrefab"), 12);
            ((UITextList)F(view, "textList")).gameObject.AddComponent<UILabel>();
            replay.AddComponent<PlayMakerFSM>();
            replay.AddComponent<ReplayFsm>();
        }

        // A knight's skills (SkillLearningMenuPane): a slot's info and upgrade buttons show with its skill, its learn
        // button with its empty place; the upgrade button opens the upgrade page, whose own button upgrades the skill
        // (its buy button, with too few scrolls, buys them); the learn button opens the learn page, whose Learn button
        // learns one the way its two radio buttons (one group: choosing one turns the other off) choose.
        static void SkillLearning(fortress.Views.GeneralSkill.SkillLearning.SkillLearningView view) {
            var slot = (fortress.Views.GeneralSkill.SkillLearning.SkillItem)F(F(F(F(view, "generalListView"), "itemPrefab"), "skillList"), "itemPrefab");
            ((UIButton)F(slot, "btnInfo")).transform.parent = ((UIButton)F(slot, "btnUpgrade")).transform.parent = slot.notEmptyGo.transform;
            ((UIButton)F(slot, "btnLearning")).transform.parent = slot.emptyGo.transform;
            ((UIButton)F(slot, "btnUpgrade")).onClick.Add(new EventDelegate(slot, "UpgradeSkill"));
            var upgradeView = (MonoBehaviour)F(view, "upgradeView");
            // The next level's labels stand in its group, the upgrade's cost's in its own (both hidden at the top level).
            ((UILabel)F(upgradeView, "lblNextLevel")).transform.parent = ((UILabel)F(upgradeView, "lblNextDesc")).transform.parent = ((GameObject)F(upgradeView, "nextLevlDesc")).transform;
            foreach (string label in new[] { "lblItemName", "lblItemDesc", "lblMaxItemNum", "lblCurItemNum", "lblItemCostNum" }) ((UILabel)F(upgradeView, label)).transform.parent = ((GameObject)F(upgradeView, "upgradeNedded")).transform;
            var upgrade = (UIButton)F(upgradeView, "btnUpgrade");
            upgrade.onClick.Add(new EventDelegate(upgrade.gameObject.AddComponent<SkillUpgradeButton>(), "Upgrade"));
            Words(Child(upgrade.gameObject, "label").AddComponent<UILabel>(), "Gear.Upgrade");
            ((UIButton)F(upgradeView, "btnBuy")).onClick.Add(new EventDelegate(upgradeView, "BuyItem"));
            // The view's pane is the one it stands on (whose head the view updates after a buy).
            Field(view, "parentMenu").SetValue(view, view.GetComponent<NGUIMenuPane>());
            ((UIButton)F(slot, "btnLearning")).onClick.Add(new EventDelegate(slot, "OpenLearnSkill"));
            var enroll = (fortress.Views.GeneralSkill.SkillLearning.EnrollView)F(view, "enrollView");
            // Each page's view is on the page that slides in and out (hidden until it is opened, and on the way back to the skills or to the other page).
            enroll.transform.parent = ((Component)F(view, "learnSkillRect")).transform;
            upgradeView.transform.parent = ((Component)F(view, "upgradeSkillRect")).transform;
            enroll.transform.parent.gameObject.SetActive(false);
            upgradeView.transform.parent.gameObject.SetActive(false);
            var learn = (UIButton)F(enroll, "btnEnroll");
            learn.onClick.Add(new EventDelegate(view, "ReqLearnSkill"));
            Words(Child(learn.gameObject, "label").AddComponent<UILabel>(), "KSkill.Learn");
            ((UIButton)F(enroll, "btnBuyItem")).onClick.Add(new EventDelegate(enroll, "OpenBuyItem"));
            foreach (UIToggle way in new[] { F(enroll, "ratio1"), F(enroll, "ratio2") }) {
                way.gameObject.AddComponent<UIButton>();
                way.group = 1;
                way.onChange.Add(new EventDelegate(enroll, "OnValueChanged"));
            }
        }

        sealed class SkillUpgradeButton : MonoBehaviour {
            void Upgrade() => NGUITools.FindInParents<fortress.Views.GeneralSkill.SkillLearning.SkillLearningView>(gameObject).ReqUpgradeSkill(0, 0, 0);
        }

        // Each empty serialized field of the pane's classes that names a widget part gets it: a GameObject field a
        // child object of its name, a Transform field one in a group of its own (the code moves or hides its parent), a field of a widget type of the NGUI stand-in a child
        // holding that widget, a GameObject field named as a prefab (itemPrefab) a prefab of its own (holding
        // the part PrefabFields names), a field of the type of a component above the pane (a content pane's frame) that
        // component, else a child holding a part of a game class that stands on a widget (OwnPart).
        static void Parts(GameObject go, Component c) {
            for (Type t = c.GetType(); t != null && t.Assembly == game; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    Type ft = f.FieldType;
                    // An empty list of widgets (a mount's extra figures' labels) holds four, each on a child of its own.
                    if (ft.IsArray && ft.GetElementType().Assembly == ngui && typeof(UIWidget).IsAssignableFrom(ft.GetElementType()) && (f.GetValue(c) as Array)?.Length == 0) {
                        Array widgets = Array.CreateInstance(ft.GetElementType(), 4);
                        for (int i = 0; i < 4; i++) widgets.SetValue(Child(go, f.Name + i).AddComponent(ft.GetElementType()), i);
                        f.SetValue(c, widgets);
                    }
                    if (!typeof(UnityEngine.Object).IsAssignableFrom(ft) || (UnityEngine.Object)f.GetValue(c) != null) continue;
                    object part = ft == typeof(GameObject) ? (PrefabItems.TryGetValue(t.Name + "." + f.Name, out Type item) ? ItemPrefab(f.Name, item).gameObject
                            : f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0
                            ? ItemPrefab(c.GetType().Name + "." + f.Name) ?? Prefab(f.Name, PrefabFields.TryGetValue(t.Name + "." + f.Name, out Type held) ? held : null) : Child(go, f.Name))
                        : ft == typeof(Transform) ? Widget(Child(Child(go, f.Name + "Group"), f.Name), c.GetType().Name + "." + f.Name).transform
                        : (ft.Assembly == ngui || ft.BaseType?.Assembly == ngui) && typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract ? Child(go, f.Name).AddComponent(ft)
                        : ft.Assembly == game && !ft.IsAbstract && ft != c.GetType() && f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 ? ItemPrefab(f.Name, ft)
                        : typeof(Component).IsAssignableFrom(ft) ? (Concrete.ContainsKey(go.name + "." + f.Name) ? null : Above(go, ft)) ?? OwnPart(go, f.Name, ft) : null;
                    // A texture button takes taps while its collider is enabled (it has one in the prefab).
                    if (part is NGUITextureButton button) button.gameObject.AddComponent<BoxCollider>();
                    if (part != null) f.SetValue(c, part);
                    // A sprite is of the icons' atlas.
                    if (part is UISprite sprite && sprite.atlas == null) sprite.atlas = IconAtlas();
                    // A button or a label that the prefab gives words.
                    if ((part is UIButtonColor || part is UILabel) && (TabWords.TryGetValue(t.Name + "." + f.Name, out string key) || TabWords.TryGetValue(f.Name, out key))) Words(part as UILabel ?? Child(((Component)part).gameObject, "label").AddComponent<UILabel>(), key);
                }
        }

        static readonly Assembly ngui = typeof(UIWidget).Assembly;

        static UIAtlas iconAtlas;
        static UIAtlas IconAtlas() => iconAtlas != null ? iconAtlas : iconAtlas = Prefab("icons", typeof(UIAtlas)).GetComponent<UIAtlas>();

        // The class the item prefab of a pane's part holds, with its parts (a prefab field of the class, or the
        // prefab field of a scroll view the class names): a mount's row in the stables' lists, its picture, its rider's; the
        // buy pop-up's item; the buy-and-use pop-up's row (a mount's experience items).
        static readonly System.Collections.Generic.Dictionary<string, Type> OwnItems = new() {
            ["MountListCtrl.scrollListProtype"] = typeof(fortress.Views.Mount.ItemMountList), ["ItemMountList.mountIconPrefab"] = typeof(fortress.Views.Mount.IconMount),
            ["MountIconListCtrl.scrollListProtype"] = typeof(fortress.Views.Mount.ItemMountListLittle), ["ItemMountListLittle.mountIconPrefab"] = typeof(fortress.Views.Mount.IconMount),
            ["MountDetailInfo.knightIconPrefab"] = typeof(fortress.Views.GameCommonWidgets.GeneralIconWidget), ["BuyItemPop.itemIconPrefab"] = typeof(ItemIconWidget),
            ["ItemBuyAndUseDialog.itemPrefab"] = typeof(fortress.Views.Common.ItemBuyAndUse),
            ["skillIconPrefab"] = typeof(fortress.Views.GameCommonWidgets.SkillIcon), ["generalIconPrefab"] = typeof(fortress.Views.GameCommonWidgets.GeneralIconWidget), ["ItemIconPrefab"] = typeof(ItemIconWidget),
        };

        // (A field's name alone stands for it in any class: a knight skill's picture.)
        static GameObject ItemPrefab(string key) {
            if (!OwnItems.TryGetValue(key, out Type type) && !OwnItems.TryGetValue(key.Substring(key.IndexOf('.') + 1), out type)) return null;
            GameObject go = EngineHost.CreatePrefab(type.Name);
            OwnParts(go, go.AddComponent(type), 1);
            // A skill's picture: its level label stands on its badge, which hides without a level (the skill library's).
            if (go.GetComponent<fortress.Views.GameCommonWidgets.SkillIcon>() is fortress.Views.GameCommonWidgets.SkillIcon skill)
                ((UILabel)F(skill, "level")).transform.parent = Child(go, "levelBadge").transform;
            return go;
        }

        // A part of a game class that stands on a widget (a check box on its texture): a child holding it with its widget parts.
        static Component OwnPart(GameObject go, string name, Type type) {
            if (type.Assembly != game || type.IsAbstract || !type.GetCustomAttributes(typeof(RequireComponent), true).Any(r => ((RequireComponent)r).m_Type0?.Assembly == ngui)) return null;
            GameObject child = Child(go, name);
            // (A tween of a UIRect, an abstract kind, stands on a plain widget.)
            if (type.GetCustomAttributes(typeof(RequireComponent), true).Any(r => ((RequireComponent)r).m_Type0 == typeof(UIRect))) child.AddComponent<UIWidget>();
            Component part = child.AddComponent(type);
            Parts(child, part);
            return part;
        }

        // The widget a pane's part object holds where the pane reads it from the object: the shop's rows' table.
        static readonly System.Collections.Generic.Dictionary<string, Type> PartWidgets = new() {
            ["PaymentMenuCS.uiTableTf"] = typeof(UITable),
        };

        static GameObject Widget(GameObject part, string field) {
            if (PartWidgets.TryGetValue(field, out Type widget)) part.AddComponent(widget);
            return part;
        }

        // A pane's item prefab of a class of the game's (the shop's blue-light row): a prefab of its own
        // holding that class with its widget parts, its engine parts (a card's collider, mesh and animators) on its
        // object, and the button its prefab holds (ItemButtons).
        static Component ItemPrefab(string name, Type type) {
            Component item = Prefab(name, type).GetComponent(type);
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                if (f.FieldType.Assembly == typeof(GameObject).Assembly && typeof(Component).IsAssignableFrom(f.FieldType) && f.FieldType != typeof(Transform) && f.IsDefined(typeof(SerializeField), false)) {
                    Component part = item.gameObject.AddComponent(f.FieldType);
                    if (part is Renderer r) r.sharedMaterial = new Material((Shader)null);
                    f.SetValue(item, part);
                }
            Parts(item.gameObject, item);
            if (ItemButtons.TryGetValue(type.Name, out var b))
                ((Component)type.GetField(b.part, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(item)).gameObject
                    .AddComponent<UIButton>().onClick.Add(new EventDelegate((MonoBehaviour)item, b.method));
            return item;
        }

        // The part of a row that is its button and the row's method a click calls: a package of the shop is bought by its price.
        static readonly System.Collections.Generic.Dictionary<string, (string part, string method)> ItemButtons = new() {
            ["BasicItem"] = ("priceLabel", "BuyProduct"),
        };

        // The menus of MenuMgr's table that show a widget-UI pane (their prefab: a KOMNGUIMenu whose
        // NGUIMenuContainer copies the pane's prefab): the pane that the same screen's NGUIMenuPaneName
        // opens, or the pane that names the menu (the siege report's view pops "AllianceWarReportPopMenu"),
        // or the pane made for it (the battle's replay).
        static readonly System.Collections.Generic.Dictionary<string, string> MenuPanes = new() {
            ["AllianceWarMenu"] = "AllianceWarInfoPane", ["AllianceWarReportPopMenu"] = "AllianceWarReportView",
            ["AllianceWarReplayMenu"] = "AllianceReplayMenuPaneImpl",
            ["AllianceCityMapPopMenu"] = "AllianceCastleMenuPane",
            ["WorldMergeMainMenu"] = "WorldMergeMainPane", ["WorldMergeInfoMenu"] = "WorldMergeInfoPane",
        };

        static GameObject BuildPaneMenu(string name, string pane) {
            GameObject go = EngineHost.CreatePrefab(name);
            var menu = go.AddComponent<KOMNGUIMenu>();
            menu.rect = new Rect(0, 0, 640, 960);
            menu.nGUIContainer = Child(go, "nGUIContainer").AddComponent<NGUIMenuContainer>();
            typeof(NGUIContainer).GetField("nguiPrefab", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(menu.nGUIContainer, BuildPane(pane));
            return go;
        }

        // The race choice of the prelude (Prelude.chooseRacePrefab): the screen's class with its widget
        // parts, a camera, and the state machine that its actions drive (RaceChoiceFsm).
        public static GameObject ChooseRace() {
            GameObject go = EngineHost.CreatePrefab("ChooseRace");
            var b = go.AddComponent<ChooseRaceBehaviour>();
            typeof(ChooseRaceBehaviour).GetField("Camera", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(b, Child(go, "Camera").AddComponent<Camera>());
            foreach (string role in new[] { "DwarfParts", "WizardParts" })
                typeof(ChooseRaceBehaviour).GetField(role, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(b, new RoleActiveRelatedParts {
                    RoleAnimation = Child(go, role + "Animation").AddComponent<Animation>(), ParticleGameObject = Child(go, role + "Particle"),
                    FrameGameObject = Child(go, role + "Frame"), ArrowHighlightGameObject = Child(go, role + "Arrow"), PaperEdges = new UISprite[0],
                });
            Parts(go, b);
            go.AddComponent<PlayMakerFSM>();
            go.AddComponent<RaceChoiceFsm>();
            return go;
        }

        static GameObject Child(GameObject parent, string name) {
            GameObject child = EngineHost.CreatePrefab(name);
            child.transform.parent = parent.transform;
            return child;
        }

        static GameObject Prefab(string name, Type part) {
            GameObject prefab = EngineHost.CreatePrefab(name);
            if (part != null) prefab.AddComponent(part);
            return prefab;
        }

        static Component Above(GameObject go, Type type) {
            for (Transform t = go.transform.parent; t != null; t = t.parent)
                if (t.GetComponent(type) is Component c) return c;
            return null;
        }

        // The name whose path is key in MenuMgr's prefabs table, once MenuMgr has made it.
        static string TableName(string key) {
            object mgr = game.GetType("MenuMgr")?.GetField("instance", BindingFlags.Public | BindingFlags.Static)?.GetValue(null);
            var table = mgr?.GetType().GetField("prefabs", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(mgr) as Hashtable;
            return table?.Cast<DictionaryEntry>().Where(e => Equals(e.Value, key)).Select(e => e.Key as string).FirstOrDefault();
        }

        // (A prefab's file name may differ from its class's name in case: BuffSubmenuItem holds BuffSubMenuItem.)
        static Type ComponentType(string name) {
            Type t = string.IsNullOrEmpty(name) ? null : game.GetType(name) ?? game.GetType(name, false, true);
            return t != null && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract ? t : null;
        }

        // The list item templates whose prefab holds a class of its own (the field names its base class: the wall's defences' rows),
        // and the parts of that class it has not (the march menu's rows show no donation's remainder).
        static readonly System.Collections.Generic.Dictionary<string, (Type type, string[] without)> ItemTemplates = new() {
            ["MarchMenu.ins_ResourceItem"] = (typeof(MarchResourceItem2), new[] { "residue", "residueTip" }),
            ["MarchMenu.ins_GeneralItem"] = (typeof(MarchGeneralItem), new string[0]),
            ["MarchTypeCon.ins_typeItem"] = (typeof(MarchTypeItem), new string[0]),
            ["MarchBoostCon.ins_boostItem"] = (typeof(PropItem), new string[0]),
            ["BookmarkMenu.listItem"] = (typeof(BookmarkItem), new string[0]),
            ["RallyMarchInfo.ins_troopItem"] = (typeof(RallyTroopItem), new string[0]),
            ["BarrackMenu.troopItem"] = (typeof(TroopItem), new string[0]),
            ["BarrackMenu.trainArray"] = (typeof(TrainItem), new string[0]),
            ["WallTroops.troopItem"] = (typeof(WallTroopItem), new string[0]),
            ["EmbassyMenu.troopItem"] = (typeof(AllianceTroopItem), new string[0]),
            ["ComingAttackDetail.techItem"] = (typeof(ListItem), new[] { "btnSelect" }), ["ComingAttackDetail.troopItem"] = (typeof(ListItem), new[] { "btnSelect" }),
            ["ChatMenu.tempItem"] = (typeof(MessageItem), new string[0]),
            ["ChatMenu.tempPrivateItem"] = (typeof(PrivateItem), new string[0]),
            ["AllianceInfo1.alc_sv_sitem"] = (typeof(AllianceInfoItem), new string[0]),
            ["AllianceMembers.ins_item"] = (typeof(LeadersItem), new string[0]),
            ["Info2_Leaders.ins_leaderItem"] = (typeof(LeadersItem), new string[0]),
            ["EventDetailRank.rankItem"] = (typeof(EventRankItem), new string[0]),
            ["LeaderboardMenu.itemTemplate"] = (typeof(MightBoardItem), new string[0]),
            ["InventoryMenu.itemTemplate"] = (typeof(InventoryObj), new string[0]),
            ["InventoryMenu.myItemTemplate"] = (typeof(InventoryObj2), new string[0]),
            ["InventoryMenu.myBulkItemTemplate"] = (typeof(InventoryObj2), new string[0]),
            ["InventoryMenu.castarShopItemTemplate"] = (typeof(CastarShopItem), new string[0]),
            ["SellItemPopup.itemTemplate"] = (typeof(SellItem), new string[0]),
        };

        // A menu's field that stands for a part its prefab shares with another field: the inventory's
        // shop / my-items bar is the tabs that ComposedMenu draws.
        static readonly System.Collections.Generic.Dictionary<string, string> SharedParts = new() {
            ["InventoryMenu.itemShop"] = "titleTab",
            ["LeaderboardMenu.toolBarTypes"] = "titleTab",
        };

        // The prefabs a part copies (a GameObject field) and the part each holds: the score's digits, the replay's model, the strengthening's rings,
        // a campaign level's sparks when it first shows, a merge schedule's world (its name).
        static readonly System.Collections.Generic.Dictionary<string, Type> PrefabFields = new() {
            ["PVEScore.numberPrefab"] = typeof(Label),
            ["AllianceReplayMenuPane.prefabObject"] = typeof(fortress.Models.AllianceWar.BattleReplay.ReplayBaseModel),
            ["StrengthenTab.ringParticle"] = typeof(ParticleSystemRenderer), ["StrengthenTab.ringMatParticle"] = typeof(ParticleSystemRenderer),
            ["StrengthenTab.trailMaterialStart"] = typeof(ParticleSystemRenderer), ["StrengthenTab.trailParticalPrefab"] = typeof(ParticleSystemRenderer),
            ["StrengthenTab.hammerParticle"] = typeof(ParticleSystemRenderer), ["StrengthenTab.particalPrefab"] = typeof(ParticleSystemRenderer),
            ["PVELevelItem.particalPrefab"] = typeof(ParticleSystemRenderer), ["MergeScheduleListItem.sourceWorldPrefab"] = typeof(UILabel),
        };

        // The prefabs (and particles) a pane copies that hold an item of their own with its parts: the memory game's
        // cards, symbols' counts and counts' labels, and its particles that fly to a match's count.
        static readonly System.Collections.Generic.Dictionary<string, Type> PrefabItems = new() {
            ["CardFlipGameMainPane.flipCardPrefab"] = typeof(ItemFlipCard), ["ItemMatchInfo.flipCardPrefab"] = typeof(ItemFlipCard),
            ["SymbolClaimRetPane.flipCardPrefab"] = typeof(ItemFlipCard), ["TutorialPane.cardPrefab"] = typeof(ItemFlipCard),
            ["CardFlipGameMainPane.matchInfoPrefab"] = typeof(ItemMatchInfo), ["SymbolClaimRetPane.symNumProtype"] = typeof(UILabel),
            ["CardFlipGameMainPane.matchFlyParGo1"] = typeof(ParticleSystemRenderer), ["CardFlipGameMainPane.matchFlyParGo2"] = typeof(ParticleSystemRenderer),
        };

        // The pages of a tab control (its Items) where its prefab holds a class of its own on each: a
        // knight's gear and information, an arm's level-up, strengthening and jewels.
        static readonly System.Collections.Generic.Dictionary<string, Type[]> TabPages = new() {
            ["GearMenu.tabControl"] = new[] { typeof(GearEquipment), typeof(GearGeneralsInfoPanel) },
            ["ArmMenu.tabControl"] = new[] { typeof(GearArmLevelUpgrade), typeof(StrengthenTab), typeof(NGUITabContent) },
        };

        // Each empty GUI part gets its component, and that component's own parts theirs (a few levels deep).
        internal static void Wire(GameObject go, Component c, int depth) {
            if (depth > 6) return;
            for (Type t = c.GetType(); t != null && t.Assembly == game; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (f.FieldType.IsArray) { WireArray(go, c, f, depth); continue; }
                    // A material the prefab gives a part (a jewel label's) is a plain one of its own.
                    if (f.FieldType == typeof(Material) && f.GetValue(c) == null) { f.SetValue(c, new Material((Shader)null)); continue; }
                    // So are an animation's figures that it gives a part (the strengthening's).
                    if (f.FieldType == typeof(ParamExtendsMono) && f.GetValue(c) == null) { f.SetValue(c, Child(go, f.Name).AddComponent<ParamExtendsMono>()); continue; }
                    // And an arm's rarity tint, a picture: a blank placeholder.
                    if (f.Name == "rareTex" && f.GetValue(c) == null) { f.SetValue(c, new Texture2D(8, 8) { name = f.Name }); continue; }
                    if (f.FieldType == typeof(GameObject) && PrefabFields.TryGetValue(t.Name + "." + f.Name, out Type held) && (GameObject)f.GetValue(c) == null)
                        f.SetValue(c, Prefab(f.Name, held));
                    if (!typeof(UIObject).IsAssignableFrom(f.FieldType) || f.FieldType.IsAbstract || (UnityEngine.Object)f.GetValue(c) != null) continue;
                    // A composed menu's head is a copy of its template (clone_menuHead) that its Init makes (the blacksmith's keeps one made before).
                    if (f.Name == "menuHead" && t == typeof(ComposedMenu)) continue;
                    // A template that the menu copies (clone_menuHead, prefabEquipItem) is a prefab of its own.
                    // Any other part stands on a child of its name (a copy of it copies that child alone).
                    GameObject holder = f.Name.StartsWith("clone_") || f.Name.StartsWith("prefab") ? EngineHost.CreatePrefab(f.Name) : Child(go, f.Name);
                    bool own = ItemTemplates.TryGetValue(t.Name + "." + f.Name, out var item);
                    Component part = holder.AddComponent(own ? item.type : f.FieldType);
                    // Disabled, as in the prefab: the menu updates its parts (an alliance tab before its Init has nothing to update).
                    ((Behaviour)part).enabled = false;
                    f.SetValue(c, part);
                    if (part is NGUIContainer tab && (TabPanes.TryGetValue(t.Name + "." + f.Name, out string pane) || TabPanes.TryGetValue(f.Name, out pane))) TabPane(tab, pane);
                    if (part is TabControl tabs && TabPages.TryGetValue(t.Name + "." + f.Name, out Type[] pages))
                        tabs.Items = pages.Select((p, i) => (TabContentUIObject)Child(holder, "Items" + i).AddComponent(p)).ToArray();
                    Wire(holder, part, depth + 1);
                    if (own) foreach (string none in item.without) item.type.GetField(none).SetValue(part, null);
                }
            foreach (var s in SharedParts.Where(s => s.Key.StartsWith(c.GetType().Name + ".")))
                c.GetType().GetField(s.Value).SetValue(c, c.GetType().GetField(s.Key.Substring(s.Key.IndexOf('.') + 1)).GetValue(c));
            if (c is StandardBuildingContent building) ComposeBuildingContent(go, building);
            // An item's picture holds its two labels: the icon, and a jewel's or a gem's second one (MyItemLayout).
            if (c is ItemPic pic && (pic.elements == null || pic.elements.Length == 0))
                pic.elements = new[] { go.AddComponent<Label>(), go.AddComponent<Label>() };
            // A city row's attack warning frame fades by its tween.
            if (c is NewCitySelectItem city) city.redFrame.gameObject.AddComponent<TweenLabelAlpha>();
            // So does a knight's hungry mount's mark.
            if (c is KnightPanel knight) knight.mountHungryEffAni = knight.mountHungryEff.gameObject.AddComponent<fortress.UIObjectAlphaTween>();
            Layout(c);
        }

        // An empty list of GUI parts (a gear tip's skill and jewel rows, the blacksmith's lists) holds as
        // many parts as the prefab's: the count of what they show (PartCounts), else four (an arm's skills
        // and jewel sockets).
        static void WireArray(GameObject go, Component c, FieldInfo f, int depth) {
            Type e = f.FieldType.GetElementType();
            if ((f.GetValue(c) as Array)?.Length > 0) {
                foreach (UIObject page in (f.GetValue(c) as TabContentUIObject[]) ?? new TabContentUIObject[0]) {
                    page.enabled = false;
                    Wire(page.gameObject, page, depth + 1);
                }
                return;
            }
            int count = PartCounts.TryGetValue(c.GetType().Name + "." + f.Name, out int n) || PartCounts.TryGetValue(c.GetType().Name, out n) ? n : 4;
            // A list of pictures (a gear kind's icons) where the prefab gives the list's count: blank placeholders.
            if (e == typeof(Texture) && PartCounts.ContainsKey(c.GetType().Name)) {
                f.SetValue(c, Enumerable.Range(0, count).Select(i => (Texture)new Texture2D(8, 8) { name = f.Name + i }).ToArray());
                return;
            }
            // Their materials (a knight's slots' light edges): plain ones.
            if (e == typeof(Material) && PartCounts.ContainsKey(c.GetType().Name)) {
                f.SetValue(c, Enumerable.Range(0, count).Select(i => new Material((Shader)null)).ToArray());
                return;
            }
            // A list of plain UIObjects (a box's components) holds what the prefab put in it, which its class does not tell: none.
            if (!typeof(UIObject).IsAssignableFrom(e) || e.IsAbstract || e == typeof(UIObject)) return;
            Array parts = Array.CreateInstance(e, count);
            for (int i = 0; i < count; i++) {
                GameObject child = Child(go, f.Name + i);
                parts.SetValue(child.AddComponent(ItemTemplates.TryGetValue(c.GetType().Name + "." + f.Name, out var item) ? item.type : e), i);
                // A row of its own class is disabled, as the prefab holds it: its list updates it (a training's
                // row has nothing to update before the list gives it its training).
                if (item.type != null) ((Behaviour)parts.GetValue(i)).enabled = false;
                Wire(child, (Component)parts.GetValue(i), depth + 1);
            }
            f.SetValue(c, parts);
        }

        // A tab that shows a widget-UI pane (NGUITabContainer) copies its prefab: the pane's class with its
        // widget parts. The academy's skill library, the stables' mounts and souls, the blacksmith's jewel combine and an
        // arm's jewel embed (a plain NGUIContainer).
        static readonly System.Collections.Generic.Dictionary<string, string> TabPanes = new() {
            ["knightSkillLibTab"] = "KnightSkillLibraryTabPane", ["mountTab"] = "MountListTabPane", ["soulsTab"] = "MountSoulsTabPane",
            ["jewelTab"] = "JewelCombineView", ["NGUITabContent.container"] = "JewelEmbedViewController",
        };

        static FieldInfo Field(object o, string name) => o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
        // A field's value, public or not.
        static object F(object o, string name) => o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

        // A jewel pane's list of the player's jewels (on the models of the provider given), its rows of the type given,
        // and the state machine that hears the list; answers the row's prefab.
        static GameObject JewelList(GameObject go, fortress.Models.Jewel.JewelModelProviderBase provider, Type rowType) {
            go.AddComponent<PlayMakerFSM>();
            var list = go.AddComponent<fortress.Controllers.Jewel.JewelItemSelectionController>();
            Field(list, "modelProvider").SetValue(list, provider);
            OwnParts(go, list, 0);
            GameObject item = EngineHost.CreatePrefab("itemPrefab");
            var row = item.AddComponent(rowType);
            OwnParts(item, row, 1);
            object scroll = Field(list, "scrollView").GetValue(list);
            Field(scroll, "itemPrefab").SetValue(scroll, row);
            return item;
        }

        // An arm's jewel embed pane: its list of jewels, the view's own four sockets (the arm's brief, apart from the controller's),
        // the arm's four sockets (each with its own state machine, which tells the controller of a tap), its pop-ups hidden,
        // the remove pop-up the one for an embedded jewel and the unlock pop-up for a locked socket (the runes or drills owned in white, or red
        // when too few; a token and a gem button), and its state machine (JewelEmbedFsm).
        static void JewelEmbed(GameObject go) {
            object pane = go.GetComponent<fortress.Controllers.Jewel.JewelEmbedViewController>(), view = Field(pane, "view").GetValue(pane);
            var sockets = go.GetComponent<fortress.Controllers.Jewel.EmbedSocketsController>();
            Action<GameObject> tappable = o => { o.AddComponent<BoxCollider>(); o.AddComponent<JewelEmbedTap>(); };
            tappable(JewelList(go, (fortress.Models.Jewel.JewelModelProviderBase)Field(pane, "modelProvider").GetValue(pane),
                typeof(fortress.Views.Jewel.Widgets.JewelEmbedScrollViewItem)).GetComponentInChildren<UIButton>().gameObject);
            go.AddComponent<JewelEmbedFsm>();
            var shown = (Component)Field(view, "gearSockets").GetValue(view);
            Field(shown, "sockets").SetValue(shown, Enumerable.Range(0, 4).Select(i => {
                GameObject socket = Child(shown.gameObject, "gearSockets" + i);
                OwnParts(socket, socket.AddComponent<fortress.Views.Jewel.Widgets.JewelSocketWidget>(), 1);
                return socket;
            }).ToArray());
            foreach (var (name, value) in new (string, object)[] { ("fsm", go.GetComponent<PlayMakerFSM>()), ("iconClickVariableName", "SelectedSocket"),
                    ("iconClickEventName", "OnSocketClicked"), ("operationOKEventName", "OnOK"), ("operationFailedEventName", "OnFailed"),
                    ("sockets", Enumerable.Range(0, 4).Select(i => {
                        GameObject socket = Child(go, "sockets" + i), widget = Child(socket, "socket" + i);
                        socket.AddComponent<PlayMakerFSM>();
                        OwnParts(widget, widget.AddComponent<fortress.Views.Jewel.Widgets.EmbedSocketWidget>(), 1);
                        tappable(widget);
                        return socket;
                    }).ToArray()) })
                Field(sockets, name).SetValue(sockets, value);
            foreach (var (name, state, button, message) in new[] { ("removePop", fortress.Views.Jewel.Widgets.JewelSocketWidget.SocketState.Embed, "Common.Remove", "jewelry.removedesc"),
                    ("unlockPop", fortress.Views.Jewel.Widgets.JewelSocketWidget.SocketState.Locked, "KSkill.Unlock", "jewelry.unlockdesc") }) {
                object pop = Field(sockets, name).GetValue(sockets);
                Field(pop, "state").SetValue(pop, state);
                Field(pop, "tokenOwnedColor").SetValue(pop, Color.white);
                Field(pop, "tokenOwnedColorInsufficient").SetValue(pop, Color.red);
                GameObject token = ((UIButton)Field(pop, "tokenButton").GetValue(pop)).gameObject, gems = Child(((Component)pop).gameObject, "gemButton");
                tappable(token);
                // Its gem button, which shows the gems it costs (its label).
                gems.AddComponent<UIButton>();
                tappable(gems);
                ((UILabel)Field(pop, "mithrilCost").GetValue(pop)).transform.parent = gems.transform;
                // The words its prefab's labels hold: its button's, the token's name and description (the pop-up adds the token's id
                // to their keys) and its message (on the first of its widgets, which the pop-up gives the message's figures).
                Words(Child(token, "label").AddComponent<UILabel>(), button);
                foreach (var (label, key) in new[] { ("tokenName", "itemName.i"), ("tokenDesc", "itemDesc.i") }) Words((UILabel)Field(pop, label).GetValue(pop), key);
                Words(Child(((NGUIWidgetArray)Field(pop, "parameterLabelList").GetValue(pop)).allElements[0].gameObject, "message").AddComponent<UILabel>(), message);
            }
            foreach (string name in new[] { "removePop", "unlockPop", "embedPop", "detailPop" }) go.transform.Find(name).gameObject.SetActive(false);
        }

        // The jewel combine pane's model, its combine button's words, its list of the player's jewels (a row's count in white, red when too few to combine,
        // yellow at the top level) and its state machine (JewelCombineFsm: a tap on a
        // jewel's row or the combine button), and its slots: a group of one, two and three slots, each a widget holding its
        // slot (JewelCombineSlotController.GetSlotsByCount).
        static void JewelCombine(GameObject go) {
            GameObject item = JewelList(go, go.AddComponent<fortress.Models.Jewel.JewelModelProviderGame>(), typeof(fortress.Views.Jewel.Widgets.JewelScrollViewItem));
            var row = item.GetComponent<fortress.Views.Jewel.Widgets.JewelScrollViewItem>();
            foreach (var (name, colour) in new[] { ("textColorAvailable", Color.white), ("textColorUnavailable", Color.red), ("textColorMaxLevel", Color.yellow) })
                Field(row, name).SetValue(row, colour);
            go.AddComponent<JewelCombineFsm>();
            var combine = (UIButton)F(go.GetComponent<fortress.Views.Jewel.JewelCombineView>(), "btnJewelCombine");
            Words(Child(combine.gameObject, "label").AddComponent<UILabel>(), "Common.CombineTab");
            foreach (var button in new[] { item.GetComponentInChildren<UIButton>(), combine }) {
                button.gameObject.AddComponent<BoxCollider>();
                button.gameObject.AddComponent<JewelCombineTap>();
            }
            foreach (var slots in go.GetComponents<fortress.Views.Jewel.WidgetControllers.JewelCombineSlotController>()) {
                FieldInfo f = slots.GetType().GetField("slotsByRequriedNumber", BindingFlags.NonPublic | BindingFlags.Instance);
                Array groups = Array.CreateInstance(f.FieldType.GetElementType(), 3);
                for (int n = 1; n <= 3; n++) {
                    object g = Activator.CreateInstance(f.FieldType.GetElementType(), true);
                    g.GetType().GetField("slots").SetValue(g, Enumerable.Range(0, n).Select(i => {
                        GameObject slot = Child(go, "slot" + n + i), jewel = Child(slot, "jewel");
                        OwnParts(jewel, jewel.AddComponent<fortress.Views.Jewel.Widgets.JewelCombineSlot>(), 1);
                        return slot.AddComponent<UIWidget>();
                    }).ToArray());
                    groups.SetValue(g, n - 1);
                }
                f.SetValue(slots, groups);
            }
        }

        // The jewels' looks that a jewel's icon reads: a plain one for each jewel of the shipped table, by its kind and level.
        static void JewelSchemes(fortress.Views.Jewel.JewelIconSchemeList list) {
            var gds = fortress.Models.Jewel.GDS.JewelGDS.Instance();
            FieldInfo data = typeof(fortress.Models.Jewel.GDS.JewelGDS).GetField("gdsData", BindingFlags.NonPublic | BindingFlags.Instance);
            if (data.GetValue(gds) == null) gds.LoadFromLocal();
            var jewels = ((fortress.GDSData<fortress.Models.Jewel.JewelData>)data.GetValue(gds)).dictionary.Values;
            typeof(fortress.Views.Jewel.JewelIconSchemeList).GetField("allSchemeByTypes", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(list,
                jewels.GroupBy(j => j.category).Select(k => new fortress.Views.Jewel.JewelIconSchemeList.JewelIconSchemeType {
                    type = k.Key, list = k.Select(j => new fortress.Views.Jewel.JewelIconScheme { level = j.level }).ToArray() }).ToArray());
        }

        // The game's own parts the pane names, and theirs (a few levels deep): a controller (the skill
        // library's) on the pane's object, a row's prefab (itemPrefab) a prefab of its own, others (tab
        // buttons, a mount's details) on a child of their name; each with its widget parts.
        static void TabPane(NGUIContainer tab, string name) {
            GameObject go = EngineHost.CreatePrefab(name);
            OwnParts(go, go.AddComponent(game.GetTypes().First(t => t.Name == name)), 0);
            if (name == "JewelCombineView") JewelCombine(go);
            if (name == "JewelEmbedViewController") JewelEmbed(go);
            typeof(NGUIContainer).GetField("nguiPrefab", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(tab, go);
        }

        // The panes that hold the game's own parts too (the world boss screen's controller, its view and model; the world
        // merge's lists and pop-ups; the alliance war's tabs; the memory game's controller, the shooting game, a knight's skills, a mystery offer's chests, the buy pop-up's slider), and the class
        // the prefab holds for a part of an abstract type (by its class's or its object's name and the field's): the world
        // boss's and the shooting game's models, the world boss's ranking's rows, the merge's, a knight's skills' and a mystery offer's lists' rows, a knight's skills' model and the jewels' models (the game's, not the editor's).
        // (A list's row is a prefab of its own, its parts as deep as a pane's; a knight's skills' view stands on their controller's object.)
        static readonly string[] OwnPanes = { "WorldBossMenuPane", "SkillLearningMenuPane", "WorldMergeMainPane", "AllianceWarInfoPane", "CardFlipGameMainPane", "ShootGameMenuPane", "MysteryOffer", "BuyItemPop" };
        static readonly System.Collections.Generic.Dictionary<string, Type> Concrete = new() {
            ["WorldBossController.model"] = typeof(WorldBossModelJ), ["ShootGameMenu.model"] = typeof(GambleModelJ),
            ["WorldBossLeaderBoard.originRankItem_normal"] = typeof(fortress.WorldBoss.WorldBossRankItem_Normal), ["WorldBossLeaderBoard.originRankItem_crossWorld"] = typeof(fortress.WorldBoss.WorldBossRankItem_CrossWorld),
            ["SkillLearningController.model"] = typeof(SkillLearningMdelGame),
            ["JewelItemSelectionController.modelProvider"] = typeof(fortress.Models.Jewel.JewelModelProviderGame), ["CombineListenerForPlaymaker.modelProvider"] = typeof(fortress.Models.Jewel.JewelModelProviderGame),
            ["JewelEmbedViewController.modelProvider"] = typeof(fortress.Models.Jewel.JewelModelProviderGame),
            ["listMergePlan.itemPrefab"] = typeof(fortress.WorldMerge.MergePlanListItem), ["listWorld.itemPrefab"] = typeof(fortress.WorldMerge.SelectWorldListItem),
            ["listMergeSchedule.itemPrefab"] = typeof(fortress.WorldMerge.MergeScheduleListItem),
            ["list.itemPrefab"] = typeof(fortress.OfferTool.MysteryOfferItem),
            ["generalListView.itemPrefab"] = typeof(fortress.Views.GeneralSkill.SkillLearning.GeneralSkillItem), ["skillList.itemPrefab"] = typeof(fortress.Views.GeneralSkill.SkillLearning.SkillItem),
        };

        // A count's tween that stands on the pane's label it counts up (the stables' souls, a mount's experience).
        static readonly System.Collections.Generic.Dictionary<string, string> CountedLabels = new() { ["MountSoulsTabPane.curSoulAniCom"] = "curSoulLab",
            ["MountListTabPane.curSoulAniCom"] = "curSoulLab", ["MountDetailInfo.expValAniCom"] = "expRateLab" };

        static void OwnParts(GameObject go, Component c, int depth) {
            Parts(go, c);
            if (c is fortress.Views.Jewel.JewelIconSchemeList schemes) JewelSchemes(schemes);
            if (depth > 4) return;
            for (Type t = c.GetType(); t != null && t.Assembly == game; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && f.FieldType.Assembly == game && typeof(Component).IsAssignableFrom(f.FieldType)
                            && (!f.FieldType.IsAbstract || Concrete.ContainsKey(go.name + "." + f.Name) || Concrete.ContainsKey(t.Name + "." + f.Name)) && (UnityEngine.Object)f.GetValue(c) == null) {
                        UILabel counted = CountedLabels.TryGetValue(t.Name + "." + f.Name, out string on) ? (UILabel)t.GetField(on, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(c) : null;
                        GameObject holder = counted != null ? counted.gameObject : f.FieldType.Name.EndsWith("Controller") || t.Name + "." + f.Name == "SkillLearningController.view" ? go : f.Name.EndsWith("Prefab") ? EngineHost.CreatePrefab(f.Name) : Child(go, f.Name);
                        // A scroll view clips to the panel on its object.
                        if (typeof(UIScrollView).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(NGUIScrollView)) holder.AddComponent<UIPanel>();
                        // A part that needs a widget of an abstract kind (a tween of a UIRect) stands on a plain widget.
                        foreach (RequireComponent req in f.FieldType.GetCustomAttributes(typeof(RequireComponent), true))
                            if (req.m_Type0 == typeof(UIRect)) holder.AddComponent<UIWidget>();
                        // A world's row is its own toggle, which switches before the row reads it.
                        UIToggle toggle = go.name + "." + f.Name == "listWorld.itemPrefab" ? holder.AddComponent<UIToggle>() : null;
                        Component part = holder.AddComponent(Concrete.TryGetValue(go.name + "." + f.Name, out Type k) || Concrete.TryGetValue(t.Name + "." + f.Name, out k) ? k : f.FieldType);
                        f.SetValue(c, part);
                        // A merge's rows take taps on their own object (their collider; a plan's select button is a look).
                        if (part is fortress.WorldMerge.MergePlanListItem || toggle != null) holder.AddComponent<BoxCollider>();
                        if (toggle != null) Field(part, "toggle").SetValue(part, toggle);
                        // Disabled, as in the prefab: the pane plays it when souls come (Begin).
                        if (counted != null) { typeof(TweenNGUILabelNum).GetField("label", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(part, counted); ((Behaviour)part).enabled = false; }
                        OwnParts(holder, part, f.Name.EndsWith("Prefab") ? 1 : depth + 1);
                        if (ItemPrefab(t.Name + "." + f.Name) is GameObject item)
                            part.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                                .First(p => p.FieldType == typeof(GameObject) && p.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0).SetValue(part, item);
                        // A tab button takes taps (its button), and its label says the words the prefab gives it.
                        if (part is TabViewBtnCtrl) {
                            holder.AddComponent<UIButton>();
                            if (TabWords.TryGetValue(f.Name, out string key)) Words(holder.GetComponentInChildren<UILabel>(), key);
                        }
                    }
        }

        // The words of the skill library's rarity tabs, and of buttons: a library skill's unlock, the stables' feed, sell
        // and turn into souls, a buy (a skill's scrolls and the buy pop-up's); the world boss's attack, cheers, rules, ranking pages,
        // rewards and more attacks; a menu head's home and gems; the world merge's text, rules and a plan's choice, and its row's
        // captions, its confirmation's target and a schedule row's start; the buy-and-use pop-up's row's use and buy (a class's part by its class and name).
        static readonly System.Collections.Generic.Dictionary<string, string> TabWords = new() {
            ["showCommonBtn"] = "KSkill.Common", ["showAdvanceBtn"] = "KSkill.Advance", ["showRareBtn"] = "KSkill.Rare", ["showEpicBtn"] = "KSkill.Epic",
            ["unlockBtn"] = "KSkill.Unlock", ["feedBtn"] = "Mount.Feed", ["sellBtn"] = "Common.Sell", ["convertBtn"] = "Mount.Convert", ["btnBuy"] = "Common.Buy", ["btnBuyItem"] = "Common.Buy",
            ["btnAttackBoss"] = "Common.Attack", ["btnPayEncourage"] = "WorldBoss.Cheer", ["btnFreeEncourage"] = "WorldBoss.Cheer", ["btnBossInfo"] = "Common.Info",
            ["btnGotoFirstPages"] = "Common.First", ["btnPreviousPage"] = "Common.Previous", ["btnNextPage"] = "Common.Next_Button", ["btnGotoLastPage"] = "Common.Last",
            ["btnViewAward"] = "EventCenter.CheckRewards", ["btnMoreChallenges"] = "Common.Buy", ["btnBuyChance"] = "Common.Buy", ["homeBtn"] = "Common.Home", ["buyMiyinBtn"] = "Common.GetMore",
            ["labelEventDesc"] = "WorldMerge.Desc", ["btnReadMe"] = "Common.Info", ["buttonSelect"] = "WorldMerge.Choose", ["MergePlanListItem.labelStartsIn"] = "EventCenter.StartsIn",
            ["MergePlanListItem.labelTargetWorld"] = "WorldMerge.TargetWorld", ["MergePlanListItem.labelSourceWorld"] = "WorldMerge.SourceWorld",
            ["SelectWorldConfirmPopup.labelTargetWorld"] = "WorldMerge.TargetWorld", ["MergeScheduleListItem.labelStartTime"] = "WorldMerge.StartTime",
            ["ItemBuyAndUse.useBtn"] = "Common.Use_button", ["ItemBuyAndUse.buyBtn"] = "Common.Buy",
        };

        static void Words(UILabel label, string key) =>
            typeof(NGUILocalize).GetField("stringKey", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(label.gameObject.AddComponent<NGUILocalize>(), key);

        // The blacksmith's lists and the knight's gear kinds (their icons, pictures and slots' materials): one a gear
        // category (Constant.Gear.ArmCategoryNumber); the help's ten topics (a title and a text each).
        static readonly System.Collections.Generic.Dictionary<string, int> PartCounts = new() {
            ["BlackSmithEquipTab.equipScrollLists"] = fortress.Constant.Gear.ArmCategoryNumber,
            ["KnightInformationPopMenu"] = fortress.Constant.Gear.ArmCategoryNumber, ["KnightPanel"] = fortress.Constant.Gear.ArmCategoryNumber,
            ["InGameHelp.subTitles"] = 10, ["InGameHelp.texts"] = 10,
        };

        // Where the parts that building menus share stand (their prefabs' layout, in the 640 x 960 GUI
        // space): a menu's head with its title, back button and gems; its tabs under it; a building's
        // details (the picture, the description and the next level's, the status and its two buttons);
        // the teleport menu's title, picture, the city's place, the two coordinate fields with their names, the
        // condition, its submit and cancel buttons; the scout's title, place,
        // time and its two buttons; the wall's tabs, their rows and its training; the rally point's, the
        // barracks', the embassy's and the watchtower's tabs; the march menu, the bookmarks, the campaign (and a level's pop-up), the city list and their rows;
        // the items' screens (the inventory, a sale, the gamble, the boosts and a boost's page, a speed-up) and their rows; the wheel game and its
        // prize; the academy's technologies (and a technology's page) and the museum's artifact kinds, artifacts and an artifact's claim;
        // the build menu's details of a building, a troop's training and the requirements' box they share.
        static void Layout(Component c) {
            switch (c) {
                // An arm's experience bar: where each of its four skills' levels stands on it (the prefab's fractions);
                // where its skills' and the level-up tab's highlights are drawn (four, a skill's each).
                case ArmPanel a:
                    a.levels = new[] { 0f, 0.25f, 0.5f, 0.75f, 1f };
                    a.flashSkillPos = new Vector2[4];
                    break;
                // An arm's level-up tab: its panel (the stars, the experience), the selection's slots with its Select and
                // Level Up buttons under it, the list of the arms to feed at the bottom (a tile each, its own Select button).
                case GearArmLevelUpgrade l:
                    l.flashPos = new Vector2[4];
                    l.flashSkillPos = new Vector2[4];
                    l.armPanel.rect = new Rect(0, 210, 640, 420);
                    Place((l.armPanel.star, 140, 40, 200, 30), (l.armPanel.experenceLabel, 140, 80, 200, 30), (l.armPanel.needExp, 340, 80, 280, 30));
                    ArmSelectionGroup sg = l.armPanel.selectionGroup;
                    sg.rect = new Rect(0, 290, 640, 130);
                    sg.animAlphaSpeed = 5;
                    (sg.btnBasePoint, sg.contentBasePos) = (new Vector2(440, 0), new Vector2(10, 0));
                    (sg.Btn_con.rect, sg.Content_con.rect) = (new Rect(0, 0, 190, 130), new Rect(0, 0, 430, 130));
                    sg.Btn_con.component = new UIObject[] { sg.btnSelect, sg.btnUpgrade };
                    sg.Content_con.component = sg.selectArms.Append<UIObject>(sg.desc).ToArray();
                    Place((sg.btnSelect, 0, 5, 190, 55), (sg.btnUpgrade, 0, 70, 190, 55), (sg.desc, 0, 105, 430, 25), (sg.selectTip, 0, 105, 430, 25));
                    for (int i = 0; i < sg.selectArms.Length; i++) sg.selectArms[i].rect = new Rect(i * 105, 0, 100, 100);
                    l.weaponsView.rect = l.scrollBasePos = l.scrollBackground.rect = new Rect(0, 640, 640, 200);
                    l.weaponsView.horizontal = true;
                    break;
                case ArmMenu m:
                    m.item.rect = new Rect(0, 0, 128, 200);
                    Place((m.item.btnSelection, 4, 140, 120, 50));
                    break;
                case MenuHead h:
                    h.rect = new Rect(0, 0, 640, 146);
                    h.btn_back.rect = new Rect(10, 28, 90, 90);
                    h.l_title.rect = new Rect(110, 40, 300, 60);
                    h.l_gem.rect = new Rect(410, 48, 100, 44);
                    h.btn_getmore.rect = new Rect(515, 48, 115, 44);
                    break;
                case ToolBar t:
                    t.rect = new Rect(20, 150, 600, 56);
                    break;
                case TeleportLocation t:
                    t.xField.rect = new Rect(140, 420, 150, 60);
                    t.yField.rect = new Rect(390, 420, 150, 60);
                    t.btnSubmit.rect = new Rect(60, 760, 240, 70);
                    t.btnCancel.rect = new Rect(340, 760, 240, 70);
                    Place((t.title, 100, 20, 440, 60), (t.icon, 40, 150, 100, 100), (t.curCoord, 160, 150, 440, 100), (t.line, 20, 265, 600, 4),
                        (t.newCoord, 40, 300, 560, 60), (t.xLabel, 40, 420, 90, 60), (t.yLabel, 300, 420, 80, 60), (t.notify, 40, 520, 560, 200));
                    break;
                // The barracks' tabs over the whole menu: the troops' kinds and list under the tabs, the training
                // list (a row each training) and the tip of an empty one; a troop's row: its picture, name, count and
                // description; a training's row: its count, progress, time, speed-up and cancel buttons.
                case BarrackMenu b:
                    b.trainTab.rect = new Rect(0, 0, 640, 960);
                    // (The troops' tab 40 down: the code puts the basic list 230 down in it, under the kinds.)
                    b.troopTab.rect = new Rect(0, 40, 640, 920);
                    b.troopSubTab.rect = new Rect(20, 170, 600, 50);
                    b.troopList_Normal.rect = b.troopList_Prestige.rect = b.troopList_Untrainable.rect = new Rect(0, 230, 640, 560);
                    b.trainningList.rect = new Rect(0, 210, 640, 620);
                    b.trainningList.rowDist = 140;
                    b.trainEmpty.rect = new Rect(20, 400, 600, 60);
                    break;
                case TrainItem i:
                    i.rect = new Rect(0, 0, 640, 140);
                    i.icon.rect = new Rect(10, 10, 120, 120);
                    i.title.rect = new Rect(150, 10, 300, 30);
                    i.owned.rect = new Rect(460, 10, 170, 30);
                    i.progress.rect = i.description.rect = new Rect(150, 50, 300, 30);
                    i.leftTime.rect = i.wait.rect = new Rect(150, 85, 300, 30);
                    i.btnSelect.rect = new Rect(470, 50, 160, 40);
                    i.btnCancel.rect = new Rect(470, 95, 160, 40);
                    break;
                case TroopItem i:
                    i.rect = new Rect(0, 0, 640, 140);
                    i.unitIcon.rect = new Rect(10, 10, 120, 120);
                    i.title.rect = new Rect(150, 10, 300, 30);
                    i.owned.rect = new Rect(460, 10, 170, 30);
                    i.description.rect = new Rect(150, 45, 470, 85);
                    break;
                // The training of a troop, over the barracks' tabs: its back button, name, description and picture, its
                // kind, stars, strength, speed, load, might and upkeep (the code puts the upkeep's figure and the stars);
                // its tabs (train, dismiss), the count, its slider (or the lock), the time and the train button; the
                // requirements under them, the troop's sayings at the bottom.
                case TrainTroop t:
                    t.rect = new Rect(0, 0, 640, 960);
                    Place((t.btnBack, 10, 220, 90, 90), (t.icon, 530, 220, 90, 90), (t.troopName, 110, 220, 410, 40), (t.description, 110, 260, 410, 60),
                        (t.propertyBack, 0, 320, 640, 100), (t.l_type, 420, 325, 60, 30), (t.l_ribbon, 500, 325, 120, 30), (t.level, 505, 325, 120, 30),
                        (t.attack, 20, 325, 200, 30), (t.health, 220, 325, 200, 30), (t.speed, 20, 355, 200, 30), (t.load, 220, 355, 200, 30),
                        (t.might, 420, 355, 200, 30), (t.upkeepTitle, 20, 385, 100, 30), (t.upkeep, 130, 385, 150, 30),
                        (t.trainAreaBack, 0, 420, 640, 230), (t.trainAreaBorder, 0, 420, 640, 230), (t.reconBack, 0, 650, 640, 240),
                        (t.tab, 20, 425, 600, 50), (t.owned, 40, 480, 300, 30), (t.trainCnt, 40, 515, 200, 60), (t.slider, 260, 525, 340, 40),
                        (t.unitUnlock, 40, 515, 560, 60), (t.trainTime, 40, 590, 320, 40), (t.btnTrain, 380, 585, 240, 60),
                        (t.reqCon, 20, 660, 600, 0), (t.lose, 20, 900, 600, 25), (t.win, 20, 930, 600, 25));
                    break;
                // The embassy's allies' tab: its list and its rows (an ally's race, name, upkeep, origin and Message button), or the line on the player's alliance and the button to it; the
                // watchtower's attacks' tab: its list and its rows (the target and the arrival over the row's button), or the tip of an empty one; an attack's
                // page in the list's place: its back button and title over its scroll view, which holds the target, arrival, attacker, alliance, army and
                // knight's lines, the enemy's research and troops, each a list of rows (a picture, a name, a figure) or the tip to upgrade (the code sets the tops under the first line).
                case EmbassyMenu e:
                    e.troopList.rect = new Rect(0, 220, 640, 600);
                    e.allianceStatusLabel.rect = new Rect(20, 300, 600, 60);
                    e.viewAllianceBtn.rect = new Rect(190, 380, 260, 60);
                    e.troopItem.rect = new Rect(0, 0, 640, 130);
                    if (e.troopItem is AllianceTroopItem ally)
                        Place((ally.bgLabel, 0, 0, 640, 130), (ally.raceLabel, 20, 25, 80, 80), (ally.nameLabel, 120, 10, 330, 35),
                            (ally.title, 120, 50, 330, 30), (ally.description, 120, 85, 330, 30), (ally.btnSelect, 470, 40, 150, 50));
                    break;
                case WatchTowerMenu w:
                    w.attackList.rect = new Rect(0, 220, 640, 600);
                    w.blankTip.rect = new Rect(20, 400, 600, 60);
                    w.attackItem.rect = new Rect(0, 0, 640, 100);
                    Place((w.attackItem.l_bg, 0, 0, 640, 100), (w.attackItem.btnSelect, 0, 0, 640, 96), (w.attackItem.title, 20, 10, 600, 35),
                        (w.attackItem.leftTime, 20, 55, 600, 30), (w.attackItem.seperateLine, 0, 96, 640, 4));
                    ComingAttackDetail detailPage = w.attackDetail;
                    detailPage.rect = new Rect(0, 210, 640, 620);
                    Place((detailPage.btnBack, 10, 5, 90, 50), (detailPage.title, 110, 5, 510, 50), (detailPage.scrollView, 0, 65, 640, 555), (detailPage.detail, 0, 0, 640, 0), (detailPage.post, 0, 0, 640, 255),
                        (detailPage.l_bg, 0, 0, 640, 255), (detailPage.target, 20, 10, 200, 35), (detailPage.targetContent, 230, 10, 390, 35), (detailPage.arrivalTime, 20, 50, 200, 35),
                        (detailPage.arrivalTimeContent, 230, 50, 390, 35), (detailPage.attacker, 20, 90, 200, 35), (detailPage.attackerRace, 230, 90, 35, 35), (detailPage.attackerContent, 275, 90, 345, 35),
                        (detailPage.alliance, 20, 130, 200, 35), (detailPage.allianceContent, 230, 130, 390, 35), (detailPage.armySize, 20, 170, 200, 35), (detailPage.armySizeContent, 230, 170, 390, 35),
                        (detailPage.generalLevel, 20, 210, 200, 35), (detailPage.generalLevelContent, 230, 210, 390, 35), (detailPage.line1, 0, 260, 640, 4), (detailPage.enemyResearch, 20, 274, 600, 35),
                        (detailPage.techBg, 10, 315, 620, 50), (detailPage.techList, 0, 320, 640, 0), (detailPage.noTech, 20, 320, 600, 40), (detailPage.line2, 0, 365, 640, 4), (detailPage.enemyTroop, 20, 374, 600, 35),
                        (detailPage.troopBg1, 10, 414, 620, 200), (detailPage.troopBg2, 10, 614, 620, 200), (detailPage.troopBg3, 10, 814, 620, 200), (detailPage.troopBg4, 10, 1014, 620, 200),
                        (detailPage.troopList, 0, 419, 640, 0), (detailPage.noTroop, 20, 424, 600, 40));
                    foreach (ListItem line in new[] { detailPage.techItem, detailPage.troopItem }) {
                        line.rect = new Rect(0, 0, 640, 40);
                        Place((line.icon, 30, 2, 36, 36), (line.title, 80, 5, 330, 30), (line.description, 420, 5, 200, 30));
                    }
                    break;
                // The rally point's tabs: the troops' and the marches' lists under the tabs, the tip of an empty
                // one, the march button at the bottom; a march's details over the marches' list (the menu puts it
                // at y 150): its back button and title under the tabs, the general's picture, name, the march's
                // type, status, target and owner, its troops' list, the recall or speed-up button (the code centres it).
                case RallyPointBuilding r:
                    r.con2_troopScroll.rect = r.con3_moveScroll.rect = new Rect(20, 210, 600, 560);
                    r.blankTip.rect = new Rect(20, 400, 600, 60);
                    r.btn_2March.rect = new Rect(190, 780, 260, 60);
                    break;
                case RallyMarchInfo r:
                    r.rect = new Rect(0, 150, 640, 620);
                    r.component = new UIObject[] { r.l_bg1, r.btn_back, r.l_title, r.l_img, r.knightAvatar, r.l_name, r.l_type, r.l_status, r.l_tileType,
                        r.l_owner, r.seperateLine, r.scroll_troop, r.btn_recall, r.btn_speedup };
                    Place((r.btn_back, 10, 60, 90, 50), (r.l_title, 110, 60, 510, 50), (r.l_bg1, 0, 120, 640, 170), (r.l_img, 20, 130, 110, 110),
                        (r.knightAvatar, 20, 130, 110, 110), (r.l_name, 150, 125, 470, 30), (r.l_type, 150, 158, 470, 30), (r.l_status, 150, 191, 470, 30),
                        (r.l_tileType, 150, 224, 470, 30), (r.l_owner, 150, 257, 470, 30), (r.seperateLine, 0, 295, 640, 4), (r.scroll_troop, 0, 300, 640, 230),
                        (r.btn_recall, 0, 545, 260, 60), (r.btn_speedup, 0, 545, 260, 60));
                    break;
                case WallMenu w:
                    w.wallTroops.rect = w.menuTrainWall.rect = w.trainningList.rect = new Rect(0, 210, 640, 700);
                    w.trainItem.rect = new Rect(0, 0, 640, 130);
                    Place((w.trainItem.title, 20, 10, 400, 30), (w.trainItem.owned, 20, 45, 300, 30), (w.trainItem.leftTime, 20, 80, 300, 30),
                        (w.trainItem.btnSelect, 470, 15, 150, 45), (w.trainItem.btnCancel, 470, 70, 150, 45));
                    w.trainEmpty.rect = new Rect(0, 400, 640, 40);
                    break;
                case WallTroops t:
                    for (int i = 0; i < 5; i++) new[] { t.limit1, t.limit2, t.limit3, t.limit4, t.limitDesc }[i].rect = new Rect(30, 10 + 30 * i, 580, 30);
                    t.troopList.rect = new Rect(0, 180, 640, 500);
                    t.troopItem.rect = new Rect(0, 0, 640, 130);
                    if (t.troopItem is WallTroopItem row)
                        Place((row.title, 20, 10, 400, 30), (row.description, 20, 45, 440, 50), (row.owned, 20, 100, 300, 25), (row.btnSelect, 470, 40, 150, 50));
                    break;
                case TrainWallTroop t:
                    Place((t.btnBack, 10, 0, 90, 50), (t.troopName, 110, 10, 500, 40), (t.owned, 20, 150, 300, 30), (t.slider, 20, 200, 440, 40),
                        (t.trainCnt, 480, 200, 140, 40), (t.trainTime, 20, 250, 400, 30), (t.btnTrain, 380, 300, 240, 60));
                    t.description.rect = new Rect(20, 60, 600, 80);
                    t.unitUnlock.rect = new Rect(20, 200, 600, 60);
                    break;
                case ScoutMenu s:
                    s.title.rect = new Rect(0, 40, 640, 60);
                    s.l_target.rect = new Rect(60, 300, 520, 40);
                    s.l_time.rect = new Rect(60, 360, 520, 40);
                    s.btnScout.rect = new Rect(60, 760, 240, 70);
                    s.btnInstant.rect = new Rect(340, 760, 240, 70);
                    break;
                // The mail's list box under its tabs (its parts stand in it from Init): the list, the page
                // buttons, compose and edit, and under them edit mode's delete, mark read and select all;
                // a mail's row (a tap on it opens the mail; in edit mode its tick); the mail to write.
                case EmailMenu e:
                    e.listCon.rect = new Rect(0, 210, 640, 750);
                    Place((e.mailView, 0, 0, 640, 470), (e.lblEmpty, 20, 200, 600, 40), (e.pageBar, 0, 480, 640, 60), (e.btnCompose, 20, 560, 190, 60),
                        (e.btnEdit, 430, 560, 190, 60), (e.btnDelete, 20, 630, 190, 60), (e.btnRead, 225, 630, 190, 60), (e.btnSelectAll, 430, 630, 190, 60));
                    break;
                case EmailItem i:
                    i.rect = new Rect(0, 0, 640, 100);
                    Place((i.bgUnread, 0, 0, 640, 100), (i.bgClick, 0, 0, 640, 100), (i.clickBtn, 0, 0, 640, 100), (i.envelopeIcon, 10, 20, 60, 60),
                        (i.userName, 80, 10, 330, 35), (i.reportMes, 80, 10, 330, 35), (i.date, 420, 10, 200, 35), (i.subject, 80, 55, 500, 35),
                        (i.reportSub, 80, 55, 500, 35), (i.btnNewMultiSelect, 5, 30, 40, 40), (i.iconGoto, 590, 35, 30, 30), (i.divideline, 0, 98, 640, 2));
                    break;
                case ComposeObj o:
                    Place((o.labelTitle, 20, 10, 600, 40), (o.labelTo, 20, 60, 110, 50), (o.txtTo, 140, 60, 480, 50), (o.labelSubject, 20, 120, 110, 50),
                        (o.txtSubject, 140, 120, 480, 50), (o.txtMessage, 20, 180, 600, 300), (o.btnSend, 430, 500, 190, 60), (o.icon, 580, 65, 40, 40));
                    break;
                case Button4Page p:
                    Place((p.btnPrev, 20, 0, 120, 50), (p.l_page, 260, 0, 120, 50), (p.btnNext, 500, 0, 120, 50));
                    break;
                // A mail read over the list: its head (the envelope, from or to whom, the subject, the date) over its body
                // in its scroll view; a report: its head (where, the date and its number) over its scene and outcome, and a
                // battle's two sides (each side's name and its troops fought / survived), and a siege's alliance-war points.
                case InboxObj o:
                    o.scrollView.component = new UIObject[] { o.titleComponent, o.messageComponent };
                    o.titleComponent.component = new UIObject[] { o.iconEnvelope, o.messageToOrFrom, o.userName, o.messageSubject, o.labelDate, o.divideline1 };
                    Place((o.titleComponent, 0, 0, 640, 140), (o.iconEnvelope, 20, 10, 80, 80), (o.messageToOrFrom, 110, 10, 80, 35), (o.userName, 190, 10, 430, 35),
                        (o.messageSubject, 110, 50, 510, 35), (o.labelDate, 110, 90, 510, 35), (o.divideline1, 0, 136, 640, 4), (o.messageComponent, 0, 0, 640, 0), (o.messageBody, 20, 0, 600, 0));
                    break;
                case ReportObj r:
                    r.componentHeader.component = new UIObject[] { r.headerTitle, r.titleLocationBtn, r.titleLocationBtn1, r.titleConquer, r.headerDate, r.headerNo };
                    r.componentScene.component = new UIObject[] { r.labelPic, r.labelTitle };
                    r.componentReport.component = new UIObject[] { r.attackerRace, r.reportAttacker, r.reportAttackerDes, r.attackerLocationBtn, r.reportWin, r.reprotAttackerFought,
                        r.reprotAttackerSurvive, r.defenderRace, r.reportDefender, r.reportDefenderDes, r.reprotDefenderFought, r.reprotDefenderSurvive };
                    r.componentAlWarGain.component = new UIObject[] { r.allianceWarGainBg, r.allianceWarGain };
                    Place((r, 0, 0, 640, 380), (r.scrollDisplay, 0, 0, 640, 380), (r.componentHeader, 0, 0, 640, 90), (r.headerTitle, 20, 5, 0, 35), (r.titleLocationBtn, 20, 5, 0, 35), (r.titleLocationBtn1, 20, 5, 0, 35),
                        (r.titleConquer, 20, 5, 300, 35), (r.headerDate, 20, 45, 300, 35), (r.headerNo, 340, 45, 280, 35), (r.componentScene, 0, 0, 640, 200),
                        (r.labelPic, 0, 0, 640, 200), (r.labelTitle, 20, 150, 600, 40), (r.componentReport, 0, 0, 640, 150), (r.attackerRace, 20, 10, 40, 40),
                        (r.reportAttacker, 70, 5, 120, 30), (r.reportAttackerDes, 190, 5, 0, 30), (r.attackerLocationBtn, 190, 5, 0, 30), (r.reportWin, 190, 5, 150, 30),
                        (r.reprotAttackerFought, 70, 40, 200, 30), (r.reprotAttackerSurvive, 270, 40, 150, 30), (r.defenderRace, 20, 80, 40, 40), (r.reportDefender, 70, 75, 120, 30),
                        (r.reportDefenderDes, 190, 75, 430, 30), (r.reprotDefenderFought, 70, 110, 200, 30), (r.reprotDefenderSurvive, 270, 110, 150, 30),
                        (r.componentAlWarGain, 0, 0, 640, 200), (r.allianceWarGainBg, 0, 0, 640, 200), (r.allianceWarGain, 20, 10, 600, 180));
                    break;
                // A mail's (or a report's) page: its back button reads Back, its previous and next buttons are pictures
                // (blank placeholders named after the buttons, as the tile pop-up's).
                case BaseSubEmail s:
                    s.btnBack.txt = fortress.Data.getArString("Common.Back");
                    foreach (Button b in new[] { s.btnPre, s.btnNext }) b.mystyle.normal.background = new Texture2D(50, 50) { name = b.name };
                    break;
                // The chat (a menu of the scene): its tabs and the settings button beside them, the notice's row, the
                // line and tips of a player without an alliance, the private tab's edit button, and the input bar at
                // the bottom, whose box holds the field, the send and request buttons and the private tab's counts
                // (the code moves the bar and sets the lists' places).
                case ChatMenu m:
                    m.componentMove.component = new UIObject[] { m.g_bgBottom, m.g_messageTxt, m.g_buttonSend, m.g_buttonRequest, m.lblPrivateListNum, m.lblNew };
                    m.componentMove.rect = new Rect(0, 875, 640, 90);
                    Place((m.g_toolBar, 10, 150, 380, 46), (m.userSettingBtn, 400, 150, 230, 46), (m.tbOfficer, 20, 200, 600, 46), (m.g_bgMiddleBodyTop, 0, 142, 640, 8),
                        (m.noticeRow, 0, 200, 640, 68), (m.noticeIcon, 10, 204, 60, 60), (m.noticeTitle, 80, 200, 540, 68), (m.noticeButton, 0, 200, 640, 68),
                        (m.allianceAlert, 20, 205, 400, 40), (m.allianceBtn, 0, 180, 160, 50), (m.alliancePic, 170, 255, 300, 180), (m.alliancejoinerObj, 10, 445, 620, 400),
                        (m.privateAlert, 20, 205, 600, 40), (m.btnEdit, 260, 885, 180, 60), (m.inputImply, 20, 890, 420, 60), (m.g_bgBottom, 0, 0, 640, 90),
                        (m.g_messageTxt, 10, 15, 440, 60), (m.g_buttonSend, 460, 15, 170, 60), (m.g_buttonRequest, 565, 15, 70, 60), (m.lblPrivateListNum, 10, 10, 240, 35), (m.lblNew, 10, 45, 240, 35));
                    break;
                // The alliance tab of a player without an alliance, under the head: its title and picture, the rows
                // to join and to create one (Init sets the create row's height), the tips; its screens over the tab
                // (their parts stand in them from Init): the back button and title they share, the list of
                // alliances with its search, heads and pages, an alliance's details (the code sets their panel's place and
                // height: its papers, rows, join requirements and description start under the title), and the new alliance's fields.
                case AllianceInfo1 a:
                    a.infoCon.rect = a.allianceListCon.rect = a.allianceDetailCon.rect = a.allianceCreatCon.rect = new Rect(0, 0, 640, 960);
                    AllianceDetail ald = a.ald_detail;
                    ald.component = new UIObject[] { ald.l_bg2, ald.l_bg1, ald.ald_l_name, ald.ld_name, ald.ald_l_leader, ald.ld_leader, ald.ald_l_members, ald.ld_members, ald.ald_l_level, ald.ld_level,
                        ald.ald_l_ranking, ald.glory_icons, ald.ld_ranking, ald.ald_l_might, ald.ld_might, ald.l_ToJoin, ald.l_ToJoin_Might, ald.l_ToJoin_Level, ald.ald_l_desc, ald.ld_desc };
                    Place((ald.l_bg2, 0, 100, 590, 640), (ald.l_bg1, 5, 105, 580, 630), (ald.ald_l_name, 20, 110, 160, 35), (ald.ld_name, 180, 110, 390, 35), (ald.ald_l_leader, 20, 150, 160, 35),
                        (ald.ld_leader, 180, 150, 390, 35), (ald.ald_l_members, 20, 190, 160, 35), (ald.ld_members, 180, 190, 390, 35), (ald.ald_l_level, 20, 230, 160, 35), (ald.ld_level, 180, 230, 390, 35),
                        (ald.ald_l_ranking, 20, 270, 160, 35), (ald.glory_icons, 180, 270, 40, 35), (ald.ld_ranking, 180, 270, 390, 35), (ald.ald_l_might, 20, 310, 160, 35), (ald.ld_might, 180, 310, 390, 35),
                        (ald.l_ToJoin, 20, 355, 550, 35), (ald.l_ToJoin_Might, 40, 395, 530, 35), (ald.l_ToJoin_Level, 40, 435, 530, 35), (ald.ald_l_desc, 20, 480, 550, 35), (ald.ld_desc, 20, 520, 550, 60));
                    Place((a.info_title, 20, 160, 600, 40), (a.info_pic, 20, 205, 600, 150), (a.info_l_joinTitle, 20, 372, 420, 35), (a.info_l_joinContent, 20, 410, 420, 45),
                        (a.info_btn_join, 450, 382, 170, 60), (a.info_tb_join, 0, 370, 640, 90), (a.info_l_creatTitle, 20, 0, 420, 35), (a.info_l_creatContent, 20, 0, 420, 45),
                        (a.info_btn_creat, 450, 0, 170, 60), (a.info_tb_creat, 0, 465, 640, 90), (a.info_l_errorTip, 20, 470, 600, 60), (a.info_alliancejoinObj, 10, 575, 620, 375),
                        (a.alc_btn_back, 10, 150, 100, 50), (a.alc_l_title, 120, 150, 400, 50), (a.alc_as_bar, 0, 210, 640, 60), (a.alc_l_bg1, 0, 275, 640, 40),
                        (a.alc_l_t1, 10, 275, 60, 40), (a.alc_l_t2, 80, 275, 280, 40), (a.alc_l_t3, 360, 275, 10, 40), (a.alc_l_t4, 370, 275, 120, 40), (a.alc_l_t5, 500, 275, 130, 40),
                        (a.alc_l_bg2, 0, 315, 640, 520), (a.alc_sv_scroll, 0, 315, 640, 520), (a.alc_l_warning, 20, 450, 600, 40), (a.alc_l_bg3, 0, 840, 640, 70), (a.alc_sv_b4g, 0, 850, 640, 50),
                        (a.ald_detail, 25, 105, 590, 640), (a.ald_btn_join, 190, 760, 260, 60), (a.aln_l_bg1, 0, 210, 640, 420), (a.aln_l_bg2, 10, 220, 620, 400),
                        (a.aln_l_name, 20, 230, 600, 35), (a.aln_it_name, 20, 270, 600, 60), (a.aln_l_desc, 20, 345, 600, 35), (a.aln_it_desc, 20, 385, 600, 160), (a.aln_btn_creat, 190, 560, 260, 60));
                    break;
                case AllianceSearchBar b:
                    Place((b.it_search, 10, 0, 420, 60), (b.btn_x, 440, 0, 60, 60), (b.btn_search, 510, 0, 120, 60));
                    break;
                // A member's alliance tabs under the menu's tabs (y 150 on, the bottom bar at 705 in them): the info tab's
                // scroll view (the code stacks its details and its bottom box in it): the name, rename and help buttons,
                // the leader, members, ranking, might, requirements and description rows, the level with its bar and the
                // donation buttons; the bottom box's rows (an option row each), the message and leave buttons.
                case AllianceInfo2 a:
                    a.rect = new Rect(0, 150, 640, 810);
                    break;
                case Info2_Main m:
                    m.rect = new Rect(0, 0, 640, 810);
                    m.component = new UIObject[] { m.scroll_view };
                    m.detailCon.component = new UIObject[] { m.l_bg2, m.l_bg1, m.ld_name, m.iconRename, m.btnRename, m.btnHelp, m.sv_l_leader, m.ld_leader,
                        m.sv_l_members, m.ld_members, m.sv_l_ranking, m.glory_icon, m.ld_ranking, m.sv_l_might, m.ld_might, m.sv_l_join, m.btn_joinMatch,
                        m.sv_l_des, m.btn_des, m.allianceIcon, m.lblAllianceLvl, m.percentBack, m.percentBar, m.percent, m.apNew, m.btnDonate, m.btnDonateItem, m.btnDonateRules };
                    m.bottomCon.component = new UIObject[] { m.sv_box, m.btn_message, m.btn_leave };
                    Place((m.scroll_view, 0, 62, 640, 640), (m.detailCon, 0, 0, 640, 490), (m.bottomCon, 0, 0, 640, 300), (m.l_bg2, 0, 0, 640, 490), (m.l_bg1, 5, 5, 630, 480),
                        (m.ld_name, 20, 10, 360, 45), (m.iconRename, 390, 15, 35, 35), (m.btnRename, 430, 10, 120, 45), (m.btnHelp, 560, 10, 60, 45),
                        (m.sv_l_leader, 20, 60, 160, 35), (m.ld_leader, 180, 60, 440, 35), (m.sv_l_members, 20, 100, 160, 35), (m.ld_members, 180, 100, 440, 35),
                        (m.sv_l_ranking, 20, 140, 160, 35), (m.glory_icon, 180, 140, 80, 35), (m.ld_ranking, 180, 140, 440, 35), (m.sv_l_might, 20, 180, 160, 35),
                        (m.ld_might, 180, 180, 440, 35), (m.sv_l_join, 20, 225, 370, 40), (m.btn_joinMatch, 400, 220, 220, 50), (m.sv_l_des, 20, 280, 370, 40),
                        (m.btn_des, 400, 275, 220, 50), (m.allianceIcon, 20, 340, 70, 60), (m.lblAllianceLvl, 20, 350, 70, 40), (m.percentBack, 100, 355, 420, 35),
                        (m.percentBar, 100, 355, 420, 35), (m.percent, 100, 355, 420, 35), (m.apNew, 530, 355, 90, 35), (m.btnDonate, 20, 420, 190, 55),
                        (m.btnDonateItem, 225, 420, 190, 55), (m.btnDonateRules, 430, 420, 190, 55), (m.sv_box, 0, 0, 640, 0), (m.btn_message, 20, 0, 290, 60), (m.btn_leave, 330, 0, 290, 60));
                    break;
                case Info_Button b:
                    b.rect = new Rect(0, 0, 640, 80);
                    Place((b.l_title, 20, 5, 520, 35), (b.l_content, 20, 40, 520, 30), (b.newIcon, 540, 5, 40, 30), (b.btn_next, 560, 15, 60, 50));
                    break;
                // The players asking to join, over the info tab: the head, the list's heads, rows and pages, the count and the two buttons.
                case Info2_Pending p:
                    p.component = new UIObject[] { p.nav_head, p.listCon, p.bottom_l, p.btn_refuse, p.btn_accept };
                    p.listCon.component = new UIObject[] { p.check_all, p.tb_l1, p.tb_l2, p.tb_l3, p.scroll_list, p.b4g };
                    Place((p.nav_head, 0, 60, 640, 50), (p.listCon, 0, 115, 640, 510), (p.check_all, 10, 0, 50, 40), (p.tb_l1, 70, 0, 250, 40), (p.tb_l2, 330, 0, 130, 40),
                        (p.tb_l3, 470, 0, 150, 40), (p.scroll_list, 0, 45, 640, 400), (p.b4g, 0, 455, 640, 50), (p.bottom_l, 20, 640, 280, 50), (p.btn_refuse, 310, 635, 150, 60), (p.btn_accept, 470, 635, 150, 60));
                    break;
                case NavigatorHead h:
                    Place((h.btn_back, 10, 0, 100, 50), (h.l_title, 120, 0, 400, 50));
                    break;
                case PendingItem i:
                    i.rect = new Rect(0, 0, 640, 80);
                    Place((i.area_Btn, 0, 0, 640, 80), (i.line_bg, 0, 78, 640, 2), (i.checkBox, 10, 20, 40, 40), (i.l_name, 70, 20, 250, 40), (i.l_cn, 330, 20, 130, 40), (i.l_might, 470, 20, 150, 40));
                    break;
                // The members tab: its tabs, the members' and the leaders' lists with their heads and the pages; a member's row
                // (its name, cities, might and mail button: the last login that a head names it has not).
                case AllianceMembers m:
                    m.rect = new Rect(0, 150, 640, 810);
                    m.memCon.component = new UIObject[] { m.tl_1, m.tl_3, m.scroll_list, m.b4g };
                    m.leadCon.component = new UIObject[] { m.leadCon.tl1, m.leadCon.tl2, m.leadCon.tl3, m.leadCon.scroll_list };
                    Place((m.tab, 20, 60, 600, 50), (m.memCon, 0, 115, 640, 590), (m.leadCon, 0, 115, 640, 590), (m.tl_1, 70, 0, 250, 40), (m.tl_3, 420, 0, 120, 40),
                        (m.scroll_list, 0, 45, 640, 480), (m.b4g, 0, 535, 640, 50), (m.leadCon.tl1, 70, 0, 250, 40), (m.leadCon.tl2, 330, 0, 90, 40),
                        (m.leadCon.tl3, 420, 0, 120, 40), (m.leadCon.scroll_list, 0, 45, 640, 540));
                    break;
                // The donations: the title, the resources' rows, the points they bring and the button; the donation
                // items' tabs, the item's picture, name, description, count held and given today, the count to give.
                case DonatePopup d:
                    Place((d.title, 20, 20, 520, 60), (d.resourceList, 20, 100, 600, 640), (d.pointTip, 30, 760, 580, 40), (d.btnDonate, 220, 820, 200, 60));
                    break;
                case DonateItemPop d:
                    Place((d.title, 20, 20, 520, 60), (d.itemTabs, 20, 100, 600, 50), (d.icon, 40, 170, 120, 120), (d.itemName, 180, 170, 420, 40), (d.itemDesc, 180, 215, 420, 80),
                        (d.owned, 40, 310, 560, 40), (d.todayTip, 40, 355, 560, 40), (d.inputCount, 40, 420, 260, 60), (d.pointTip, 320, 430, 300, 40), (d.btnDonate, 220, 520, 200, 60));
                    break;
                // A resource's (or troop's) row of the donation and of the march: its picture and name, the amount to give and
                // its field, what the city keeps, and the slider between its ends (the code shows the ends or the donation's tips).
                case MarchResourceItem2 i:
                    i.rect = new Rect(0, 0, 570, 150);
                    Place((i.l_img, 10, 10, 70, 70), (i.l_name, 90, 5, 180, 35), (i.actionTip, 280, 5, 70, 40), (i.input_number, 350, 5, 130, 40), (i.residueTip, 90, 45, 90, 30),
                        (i.residue, 180, 45, 150, 30), (i.l_min, 10, 90, 70, 30), (i.slider, 90, 90, 370, 30), (i.l_max, 470, 90, 100, 30), (i.redFrame, 350, 5, 130, 40));
                    break;
                case LeadersItem i:
                    i.rect = new Rect(0, 0, 640, 80);
                    Place((i.l_RaceIcon, 10, 16, 48, 48), (i.btn_name, 70, 15, 250, 50), (i.l_cities, 330, 20, 90, 40), (i.l_might, 420, 20, 120, 40), (i.btn_mail, 540, 15, 90, 50), (i.l_line, 0, 78, 640, 2));
                    break;
                // The quests' box (Init fills it, the code sets its top and its list's height): the tabs, the recommended
                // quest's bar, picture, name, go and claim buttons, the list under them; the tabs' marks of the
                // campaign; a quest's details (the box the code pushes holds them): their back button, title,
                // picture, description, claim button and rewards.
                case Mission m:
                    m.scrollView.component = new UIObject[] { m.missionItemObj };
                    m.scrollView.rect = new Rect(0, 146, 640, 814);
                    m.componentRec.rect = new Rect(0, 50, 640, 910);
                    Place((m.toolBar, 20, 100, 600, 56), (m.framelbl, 0, 156, 640, 8), (m.titleBg, 0, 160, 640, 36), (m.titleRec, 20, 160, 400, 36), (m.titleStar, 590, 163, 30, 30),
                        (m.itemBg, 0, 196, 640, 100), (m.finishBg, 0, 196, 640, 100), (m.iconWomen, 10, 200, 90, 90), (m.itemTitle, 110, 206, 350, 40), (m.finishDescription, 110, 246, 350, 40),
                        (m.btnGoto, 0, 196, 460, 100), (m.itemGoto, 430, 231, 30, 30), (m.btnClaim, 470, 221, 150, 50), (m.btnAchievement, 470, 221, 150, 50), (m.itemDivide, 0, 298, 640, 2),
                        (m.scrollList, 0, 300, 640, 605), (m.newChapter, 580, 150, 40, 40), (m.lockPVE, 580, 155, 40, 40));
                    break;
                case MIssionItemObj o:
                    o.rect = new Rect(0, 0, 640, 550);
                    Place((o.btnBack, 10, 10, 90, 50), (o.subMenuTitle, 110, 10, 420, 50), (o.itemIcon, 20, 80, 120, 120), (o.questDescription, 160, 80, 460, 300),
                        (o.btnGetReward, 220, 0, 200, 60), (o.itemDecoration, 430, 0, 60, 60), (o.divideline, 0, 0, 640, 4), (o.questReward, 20, 0, 600, 35), (o.componentObj, 0, 0, 640, 0));
                    o.rewardItem.rect = new Rect(0, 0, 270, 130);
                    break;
                // The leaderboard (the code sets the search's places and the list's): the date tabs (or the tips) and help under the search,
                // the columns' heads over the list, the player's own row, the season's time and the pages under it.
                case LeaderboardMenu m:
                    Place((m.input_key, 27, 230, 300, 60), (m.btn_x, 333, 230, 60, 60), (m.toolBarDates, 23, 300, 389, 40), (m.lblTips1, 20, 290, 480, 25),
                        (m.lblTips2, 20, 315, 480, 25), (m.btnHelp, 512, 295, 60, 50), (m.gloryIcon, 450, 295, 50, 50), (m.lblFrameBack, 0, 340, 640, 430),
                        (m.lblTipColumns, 0, 345, 640, 60), (m.lblRank, 25, 360, 130, 40), (m.userName, 160, 355, 180, 30), (m.lblAlcAndName, 256, 375, 180, 30),
                        (m.lblMight, 340, 360, 120, 40), (m.lbl_noresult, 20, 560, 600, 40), (m.l_my_bg, 0, 770, 640, 80), (m.myIndex, 25, 790, 40, 40),
                        (m.mylblRank, 70, 790, 40, 40), (m.mylblName, 160, 775, 180, 35), (m.mylblAllianceName, 160, 810, 180, 35), (m.mylblMight, 340, 790, 120, 40),
                        (m.t_bg, 0, 850, 640, 45), (m.t_name, 0, 850, 400, 45), (m.t_name2, 400, 850, 220, 45), (m.inputPager, 0, 900, 640, 50));
                    break;
                // The report of a bug: its title, what to write, the field and the send button.
                case BugsAndIssues b:
                    Place((b.title, 20, 20, 520, 60), (b.labelDesc, 20, 100, 600, 60), (b.inputReport, 20, 170, 600, 400), (b.btnSend, 220, 600, 200, 60));
                    break;
                // A help page: its topic, then its sections (a title over a text each) and the link in the scroll view.
                case InGameHelp h:
                    foreach (Label l in h.subTitles.Concat(h.texts)) l.rect = new Rect(20, 0, 600, 40);
                    Place((h.subTitle, 20, 150, 600, 50), (h.scroll, 0, 200, 640, 760), (h.helpLink, 20, 0, 600, 50));
                    break;
                // A player's row of the leaderboard: the rank, the badge or race, the name over the alliance, the glory or
                // might, the glory's buff (the code sets their x).
                case MightBoardItem i:
                    i.rect = new Rect(0, 0, 640, 80);
                    Place((i.lblRank, 25, 20, 40, 40), (i.lblRaceIcon, 70, 20, 40, 40), (i.lblName, 160, 5, 180, 35), (i.lblAllianceName, 160, 40, 180, 35),
                        (i.lblMight, 340, 20, 120, 40), (i.lblBuff, 460, 20, 170, 40));
                    break;
                // An event's row: its picture (or lock), name, time or state, the new and prize marks.
                case EventCenterItem i:
                    i.rect = new Rect(0, 0, 640, 120);
                    Place((i.icon, 10, 20, 80, 80), (i.lockIcon, 10, 20, 80, 80), (i.eventName, 100, 10, 400, 35), (i.timeDescription, 100, 50, 180, 30),
                        (i.eventTimeFrame, 270, 48, 230, 34), (i.eventTime, 280, 50, 220, 30), (i.stateDescription, 100, 50, 400, 30), (i.crossTips, 100, 85, 400, 30),
                        (i.lNew, 520, 10, 100, 30), (i.prizeIcon, 530, 45, 90, 60), (i.bulletLabel, 505, 55, 20, 20), (i.btnSelect, 570, 40, 60, 40));
                    break;
                // An event's details, one under another (the detail stacks their prefabs; the time and the prize draw
                // their parts in the detail's place, the title and the ranking as their boxes' parts): the title with
                // its picture, name, description, help and goal buttons; the time; the prize's line and button; the
                // ranking's heads, list, the player's line and its pages.
                case EventDetailEventTitle t:
                    t.rect = new Rect(0, 0, 640, 180);
                    t.component = new UIObject[] { t.titleBg, t.icon, t.lockIcon, t.eventName, t.eventDesc, t.seriesTitle, t.seriesIndex, t.seriesDesc, t.crossTips, t.btn_Help, t.btn_goal };
                    Place((t.icon, 20, 20, 80, 80), (t.lockIcon, 20, 20, 80, 80), (t.eventName, 120, 15, 420, 40), (t.eventDesc, 120, 60, 500, 60),
                        (t.btn_Help, 560, 15, 60, 50), (t.btn_goal, 430, 125, 190, 50));
                    break;
                case EventDetailTimeBar b:
                    Place((b.timeDescription, 20, 190, 250, 30), (b.eventTimeFrame, 270, 185, 250, 40), (b.eventTime, 280, 190, 230, 30));
                    break;
                case EventDetailRewardClaim r:
                    Place((r.description, 20, 235, 400, 60), (r.btn_Prize, 430, 235, 190, 60));
                    break;
                case EventDetailRank k:
                    k.rect = new Rect(0, 300, 640, 440);
                    // (A series event's ranking shows its points: the prefab of a plain event has none.)
                    k.titleSeriesPoint = k.mySeriesPoint = null;
                    k.component = new UIObject[] { k.bgFlag, k.titleRank, k.titleName, k.titleWorld, k.titleScore, k.splitLine1, k.splitLine2, k.splitLine3,
                        k.rankList, k.tipsOnLeaderboard, k.myRank, k.myName, k.myScore, k.ec_Btn4Page, k.l_ClickTip };
                    Place((k.titleRank, 23, 0, 110, 40), (k.titleName, 143, 0, 280, 40), (k.titleWorld, 360, 0, 100, 40), (k.titleScore, 430, 0, 190, 40),
                        (k.rankList, 0, 45, 640, 230), (k.tipsOnLeaderboard, 20, 280, 600, 30), (k.bgFlag, 0, 310, 640, 45),
                        (k.myRank, 23, 312, 110, 40), (k.myName, 143, 312, 280, 40), (k.myScore, 430, 312, 190, 40),
                        (k.ec_Btn4Page, 0, 360, 640, 40), (k.l_ClickTip, 20, 405, 600, 30));
                    break;
                case Input2Page p:
                    Place((p.btnPrev, 20, 0, 100, 40), (p.inputPage, 200, 0, 100, 40), (p.l_total, 300, 0, 80, 40), (p.btnGo, 390, 0, 100, 40), (p.btnNext, 520, 0, 100, 40));
                    break;
                // An event's prize page: a pop-up over the mask, its frame around the paper (the code places the title's strip
                // and the paper), the title, the congratulations and the line over the prizes' list, the OK button under it; a
                // prize's row: its picture, name and count.
                case EventAwardMenu a:
                    Place((a.mask, 0, 0, 640, 960), (a.labelFrame, 20, 115, 600, 700), (a.bg_Flower, 40, 215, 560, 90), (a.titleText, 100, 145, 440, 55),
                        (a.lCongrats, 60, 225, 520, 70), (a.bg_Line, 50, 305, 540, 4), (a.prizeList, 50, 315, 540, 390), (a.btn_OK, 220, 720, 200, 70));
                    break;
                // An event's rules: over the mask, on the paper, the title and its line over the rules' text.
                case EventRulesMenu r:
                    Place((r.mask, 0, 0, 640, 960), (r.title, 40, 20, 500, 60), (r.bgLine, 40, 90, 560, 4), (r.rulesContent, 40, 110, 560, 800));
                    break;
                // A rank's prizes (a tapped ranking row): on the paper, the title, the rank's words and the line over the prizes' list.
                case EventRankAwardPreviewMenu p:
                    Place((p.title, 40, 20, 500, 60), (p.description, 40, 90, 560, 40), (p.bg_Line, 40, 140, 560, 4), (p.prizeList, 50, 150, 540, 760));
                    break;
                case NewSubItem i:
                    i.rect = new Rect(0, 0, 540, 110);
                    Place((i.backLabel, 0, 0, 540, 110), (i.icon, 15, 10, 90, 90), (i.pic, 15, 10, 90, 90), (i.frame, 15, 10, 90, 90),
                        (i.gearItemColor, 15, 10, 90, 90), (i.title, 125, 15, 400, 40), (i.description, 125, 60, 400, 35));
                    break;
                // A chat line (the code sets its heights and the message's place): the rules' row (its picture, text
                // and line), a player's line with its picture, name, time, message and help button.
                case MessageItem m:
                    m.rect = new Rect(0, 0, 640, Row);
                    Place((m.bgChatRules, 0, 0, 640, 0), (m.chatRules, 160, 0, 460, 0), (m.lineRule, 0, 0, 640, 4), (m.btnBackground, 0, 0, 640, 0), (m.iconType, 20, 10, 80, 80),
                        (m.btnUserInfo, 20, 10, 80, 80), (m.userName, 120, 10, 330, 30), (m.time, 460, 10, 160, 30), (m.message, 120, 0, 420, 0), (m.helpBg, 110, 0, 520, 0), (m.helpBtn, 540, 50, 90, 50));
                    break;
                // The march menu: the navigator's title and back button at the top; its pages (drawn in the
                // navigator's 570-wide group) with their lists under the title; under the lists the capacity
                // bars (the menu puts them), the totals, the hint and the next button.
                case MarchMenu m:
                    m.navHead.rect = new Rect(0, 0, 640, 90);
                    Place((m.navHead.l_title, 100, 15, 440, 60), (m.navHead.btn_back, 10, 10, 80, 70), (m.mc_type.l_coor, 10, 600, 200, 50),
                        (m.mc_type.p_it_x, 220, 600, 160, 50), (m.mc_type.p_it_y, 400, 600, 160, 50), (m.mc_type.btn_bookmark, 400, 660, 160, 50), (m.ins_capacity, 10, 0, 600, 60),
                        (m.blankTip, 20, 300, 530, 60), (m.bottomHint, 20, 780, 600, 40), (m.btn_next, 200, 840, 240, 70));
                    foreach (UIObject page in new UIObject[] { m.mc_type, m.con_general, m.con_troop, m.con_resource, m.mc_boost }) page.rect = new Rect(0, 0, 570, 800);
                    foreach (UIObject list in new UIObject[] { m.mc_type.t_scroll, m.scroll_general, m.scroll_troop, m.scroll_troop_legendary, m.scroll_resource, m.mc_boost.l_boosts })
                        list.rect = new Rect(0, 90, 570, 500);
                    m.ins_GeneralItem.rect = m.ins_TroopItem.rect = m.mc_type.ins_typeItem.rect = m.mc_boost.ins_boostItem.rect = new Rect(0, 0, 570, 120);
                    m.tp_l_resource.rect = m.tp_l_resource2.rect = m.resourceBack.rect = m.l_mtile.rect = m.reassignTime.rect = new Rect(20, 730, 600, 45);
                    break;
                // A march type's and a general's row: the radio button with the name, the general's level; a boost's row:
                // its picture, name and description, the price or count and its buttons.
                case MarchTypeItem i:
                    i.radioBtn.rect = new Rect(20, 10, 530, 100);
                    break;
                case MarchGeneralItem i:
                    Place((i.radioBtn, 20, 10, 400, 100), (i.description, 430, 35, 120, 50));
                    break;
                case PropItem i:
                    Place((i.l_img, 10, 10, 100, 100), (i.l_title, 120, 5, 290, 35), (i.l_description, 120, 45, 290, 70), (i.st1_l_price, 420, 5, 140, 30),
                        (i.st2_l_num, 420, 5, 140, 30), (i.st1_btn_buyuse, 420, 50, 140, 50), (i.st2_btn_use, 420, 40, 140, 36), (i.st2_btn_buy, 420, 80, 140, 36));
                    break;
                // The bookmarks: the head with its title, home, delete and edit buttons and the tick of all, the list, its
                // pages, the line of an empty one, the filters at the bottom (all, favourite, friendly, hostile); a bookmark's
                // row: the button of the whole row, the tick (edit mode), the name (or its field), the place, the edit and tag buttons.
                case BookmarkMenu m:
                    Place((m.headBgLabel, 0, 0, 640, 86), (m.l_title, 110, 15, 300, 56), (m.btn_home, 10, 8, 90, 70), (m.btn_del, 310, 15, 150, 56),
                        (m.btn_edit, 470, 15, 150, 56), (m.togbtSelectedAll, 20, 90, 300, 40), (m.scrollList, 0, 135, 640, 635), (m.bg, 0, 775, 640, 60),
                        (m.b4g, 0, 780, 640, 50), (m.lblEmpty, 20, 300, 600, 60), (m.bottomBgLabel, 0, 850, 640, 110));
                    for (int i = 0; i < 4; i++) {
                        new[] { m.lblAll, m.lblFavorite, m.lblFriendly, m.lblHostile }[i].rect = new Rect(160 * i, 850, 160, 110);
                        new[] { m.btnAll, m.btnFavorite, m.btnFriendly, m.btnHostile }[i].rect = new Rect(160 * i + 30, 855, 100, 100);
                    }
                    break;
                case BookmarkItem i:
                    i.bgButton.rect = i.bgClick.rect = i.lblbg.rect = new Rect(0, 0, 640, 120);
                    Place((i.toggle, 10, 40, 40, 40), (i.title, 60, 10, 360, 45), (i.inputTextTitle, 60, 10, 360, 45), (i.description, 60, 60, 360, 45),
                        (i.lblAttachInfo, 60, 60, 360, 45), (i.btnEdit, 430, 35, 90, 50), (i.btnFavorite, 430, 35, 60, 50), (i.btnFriendly, 500, 35, 60, 50),
                        (i.btnHostile, 570, 35, 60, 50), (i.divideline, 0, 116, 640, 4));
                    break;
                // A troop's or a resource's row: its picture, name, slider, count field and limits.
                // The city list: its title and line, the list of the cities' rows; a row: its frames and picture, the
                // city's number and name, the lock or the current city's mark, the switch that hides its troops, the
                // button of the whole row (drawn after the switch, which keeps its clicks).
                case NewCities n:
                    Place((n.title, 100, 20, 440, 60), (n.titleLine, 20, 90, 600, 4), (n.cityList, 0, 100, 640, 840), (n.cityItem, 0, 0, 640, 150));
                    break;
                case NewCitySelectItem i:
                    i.rect = i.btnDefault.rect = i.backFrame.rect = i.currentFrame.rect = i.redFrame.rect = new Rect(0, 0, 640, 150);
                    i.cityFrame.rect = new Rect(10, 5, 620, 140);
                    Place((i.cityIcon, 230, 25, 180, 110), (i.blackBar_small, 10, 5, 620, 45), (i.blackBar_big, 10, 95, 620, 50), (i.number, 20, 10, 40, 36), (i.cityName, 70, 10, 550, 36),
                        (i.curTxt, 470, 100, 150, 40), (i.entryBtn, 570, 50, 50, 50), (i.state_1, 430, 80, 50, 50), (i.state_2, 445, 95, 20, 20),
                        (i.lockIcon, 300, 50, 40, 40), (i.lockTxt, 160, 100, 300, 40), (i.shadowLine, 10, 144, 620, 6), (i.btnOnAndOff, 5, 100, 145, 45),
                        (i.hiddenTroopsIcon, 7, 100, 40, 40));
                    i.btnOnAndOff.textRectOn = new Rect(5, 0, 95, 45);
                    i.btnOnAndOff.textRectOff = new Rect(45, 0, 95, 45);
                    break;
                // A held plain's row in the new city's plains: the button of the whole row, the picture, the name, the place
                // (the row puts it after the name) and the arrow.
                case PlainItem i:
                    Place((i.btnSelect, 0, 0, 640, 120), (i.icon, 10, 10, 100, 100), (i.labelTypeAndCoor, 130, 40, 300, 40), (i.labelPosition, 0, 40, 150, 40), (i.arrow, 570, 35, 50, 50));
                    break;
                // The campaign: its tabs' parts stand in its box (componentRec, which the menu puts 50 down) under the
                // tabs: the featured chapter (its picture, title, text, time and chest, the go button over it), the bar
                // of the current chapter with the energy and its add button, the chapters' list or the alliance bosses'
                // list with its cool-down, buttons and pages; the menu's marks on the tabs.
                case CampaignMenu p:
                    p.componentRec.rect = new Rect(0, 50, 640, 910);
                    p.itemBg.rect = p.eliteUI_bg.rect = p.eliteUI_maskBg.rect = p.btnGoto.rect = new Rect(0, 160, 640, 200);
                    p.titleBg.rect = p.eliteUI_titleBg.rect = new Rect(0, 370, 640, 50);
                    p.scrolllistChapters.rect = p.eliteUI_scrollListChapter.rect = p.eliteUI_scrollListBg.rect = new Rect(0, 425, 640, 485);
                    p.scrollAllianceBoss.rect = p.newAllianceMask.rect = new Rect(0, 425, 640, 340);
                    p.chapterGoto.rect = p.eliteUI_iconGoto.rect = new Rect(570, 290, 50, 50);
                    p.EnergyHeart.rect = p.eliteUI_potionIcon.rect = new Rect(370, 375, 40, 40);
                    p.EnergyAddBG.rect = p.btnAddEnergy.rect = new Rect(480, 375, 40, 40);
                    Place((p.iconWomen, 10, 165, 150, 190), (p.itemTitle, 170, 161, 450, 40), (p.itemDesc, 170, 205, 450, 80), (p.timeLeft, 170, 290, 300, 30),
                        (p.iconChest, 540, 170, 80, 80), (p.iconChestShadow, 545, 175, 80, 80), (p.flashBackLight, 520, 150, 120, 120),
                        (p.eliteUI_chainLeft, 0, 160, 30, 200), (p.eliteUI_chainRight, 610, 160, 30, 200), (p.itemDivide, 0, 364, 640, 4), (p.framelbl, 0, 156, 640, 8),
                        (p.titleRec, 60, 370, 300, 50), (p.EnergyNum1, 440, 380, 18, 30), (p.EnergyNum2, 422, 380, 18, 30), (p.EnergyNum3, 404, 380, 18, 30),
                        (p.timeRemaining, 525, 370, 110, 50), (p.coolDwonBG, 20, 375, 40, 40), (p.btnCooldown, 20, 375, 220, 40), (p.coolDownTime, 60, 375, 180, 40),
                        (p.actionBack, 0, 770, 640, 140), (p.btnRefresh, 20, 780, 190, 60), (p.btnAttack, 225, 780, 190, 60), (p.btnGetReward, 430, 780, 190, 60),
                        (p.newAllianceBoss, 20, 560, 600, 60), (p.inputPager, 100, 850, 440, 50), (p.inputPager.btnPrev, 0, 0, 60, 50),
                        (p.inputPager.inputPage, 70, 0, 100, 50), (p.inputPager.l_total, 175, 0, 60, 50), (p.inputPager.btnNext, 240, 0, 60, 50),
                        (p.inputPager.btnGo, 320, 0, 120, 50), (p.newChapter, 170, 150, 40, 40), (p.lockPVE, 180, 160, 30, 36),
                        (p.eliteUI_lockPVE, 385, 160, 30, 36), (p.flashLabel, 430, 830, 190, 60));
                    break;
                // A campaign level's pop-up: the enemy's picture; its boxes' parts (the prefab's), one box under another:
                // the enemy (name, level, might, life), the score, the chance to find (the code sets their heights), the
                // resources won (drawn side by side), the attack's row (the code sets the buttons' places).
                case PVEMarchMenu m:
                    m.Boss_Info_con.component = new UIObject[] { m.EnemyName, m.EnemyLevel, m.might, m.HP, m.HPBar };
                    m.Score_Info_con.component = new UIObject[] { m.scoreDesc, m.cup, m.moreInfoBtn };
                    m.ChanceReward_con.component = new UIObject[] { m.CR_title, m.CR_Icon, m.NoItemsTip, m.CR_Icon_describle, m.CR_describle, m.keyIcon };
                    m.ResourseReward_con.component = new UIObject[] { m.gold, m.food, m.wood, m.tie, m.ore, m.xp };
                    m.Action_con.component = new UIObject[] { m.labelStamina, m.attackBtn, m.resetBtn, m.detailsBtn };
                    Place((m.l_icon, 20, 100, 200, 200), (m.iconBack, 20, 100, 200, 200), (m.Boss_Info_con, 0, 8, 640, 300), (m.EnemyName, 240, 100, 380, 40),
                        (m.EnemyLevel, 240, 145, 380, 40), (m.might, 240, 190, 380, 40), (m.HP, 240, 235, 380, 40), (m.HPBar, 240, 235, 380, 30),
                        (m.Score_Info_con, 0, 310, 640, 60), (m.scoreDesc, 20, 0, 200, 50), (m.cup, 220, 0, 250, 50), (m.moreInfoBtn, 480, 0, 140, 50),
                        (m.ChanceReward_con, 0, 300, 640, 320), (m.CR_title, 20, 0, 600, 40), (m.CR_Icon, 20, 0, 100, 100), (m.NoItemsTip, 160, 0, 460, 40),
                        (m.CR_Icon_describle, 160, 0, 460, 40), (m.CR_describle, 160, 0, 460, 60), (m.keyIcon, 560, 170, 60, 60), (m.avia, 20, 640, 600, 40),
                        (m.ResourseReward_con, 20, 680, 600, 50), (m.gold, 0, 0, 100, 50), (m.food, 0, 0, 100, 50), (m.wood, 0, 0, 100, 50),
                        (m.tie, 0, 0, 100, 50), (m.ore, 0, 0, 100, 50), (m.xp, 0, 0, 100, 50), (m.Action_con, 0, 730, 640, 230), (m.labelStamina, 0, 100, 300, 40),
                        (m.attackBtn, 0, 0, 0, 60), (m.resetBtn, 0, 0, 0, 60), (m.detailsBtn, 0, 0, 0, 60));
                    break;
                // A campaign fight's report: the flag and the win or loss title at the top, the score, its boxes' parts (the
                // prefab's): the resources won (drawn side by side), the chance reward (its picture, name and text, the key's
                // background and line) or a time-limited chapter's two rewards, the glory row; the key's picture; the code sets
                // the boxes' tops and some parts' (Init) and the texts' widths.
                case PVEMarchReport r:
                    r.ResourseReward_con.component = new UIObject[] { r.gold, r.food, r.wood, r.tie, r.ore, r.xp };
                    r.ChanceReward_con.component = new UIObject[] { r.CR_BG, r.CR_title, r.CR_IconBG, r.CR_Icon, r.CR_Icon_describle, r.CR_describle, r.CR_KeyBG, r.keyDesc };
                    r.PeriodReward_con.component = new UIObject[] { r.PR_Icon_Left, r.PR_Name_Left, r.PR_Count_Left, r.PR_Icon_Right, r.PR_Name_Right, r.PR_Count_Right };
                    r.glory_con.component = new UIObject[] { r.gloryBg, r.gloryIcon, r.gloryName, r.gloryValue, r.gloryTimesTips };
                    r.keyIcon.mystyle.normal.background = new Texture2D(60, 60) { name = "keyIcon" };
                    Place((r.lightBGtoRight, 220, 0, 200, 130), (r.lightBGtoLeft, 220, 0, 200, 130), (r.flagBG, 280, 5, 80, 80), (r.flagIcon, 285, 10, 70, 70),
                        (r.paper, 40, 85, 560, 60), (r.Title, 40, 90, 560, 50), (r.ImageTitle, 130, 90, 0, 50), (r.scoreBg, 120, 145, 400, 50), (r.scoreDesc, 100, 150, 140, 40),
                        (r.HighScore, 0, 157, 0, 26), (r.RR_decorateBG, 20, 200, 600, 50), (r.ResourseReward_con, 20, 200, 600, 50), (r.gold, 0, 0, 100, 50),
                        (r.food, 0, 0, 100, 50), (r.wood, 0, 0, 100, 50), (r.tie, 0, 0, 100, 50), (r.ore, 0, 0, 100, 50), (r.xp, 0, 0, 100, 50),
                        (r.ChanceReward_con, 0, 184, 640, 320), (r.CR_title, 20, 95, 600, 40), (r.CR_BG, 10, 140, 620, 170), (r.CR_IconBG, 20, 148, 100, 100),
                        (r.CR_Icon, 30, 159, 80, 80), (r.CR_Icon_describle, 130, 152, 324, 50), (r.CR_describle, 130, 210, 324, 50), (r.CR_KeyBG, 470, 144, 150, 150),
                        (r.keyDesc, 130, 260, 480, 40), (r.keyIcon, 515, 348, 60, 60), (r.PeriodReward_con, 0, 102, 640, 320), (r.PR_Icon_Left, 20, 198, 80, 80),
                        (r.PR_Name_Left, 110, 191, 200, 30), (r.PR_Count_Left, 110, 219, 200, 30), (r.PR_Icon_Right, 330, 198, 80, 80), (r.PR_Name_Right, 420, 191, 200, 30),
                        (r.PR_Count_Right, 420, 219, 200, 30), (r.glory_con, 0, 205, 640, 100), (r.gloryBg, 20, 0, 600, 100), (r.gloryIcon, 30, 10, 60, 60),
                        (r.gloryName, 100, 5, 200, 40), (r.gloryValue, 300, 5, 300, 40), (r.gloryTimesTips, 100, 55, 500, 40));
                    break;
                // A campaign map, a page of its chapter's list; a locked one's lock page over it: its lock, and under it its
                // words, the keys it takes and its Unlock button.
                case PVEMapItem m:
                    m.rect = new Rect(0, 0, 640, 442);
                    break;
                case PVEUnlock u:
                    u.rect = u.Con_Txt.rect = u.Con_LockIcons.rect = new Rect(0, 0, 640, 442);
                    u.Con_LockIcons.component = new UIObject[] { u.lockUp, u.lockDown };
                    u.Con_Txt.component = new UIObject[] { u.lockDesc, u.LockkeyIcon, u.LockkeyDesc, u.btnUnlock };
                    Place((u.lockUp, 270, 40, 100, 80), (u.lockDown, 270, 120, 100, 80), (u.lockDesc, 20, 220, 600, 60), (u.LockkeyDesc, 80, 290, 540, 50),
                        (u.btnUnlock, 220, 360, 200, 60));
                    break;
                // A chapter's row: the button of the whole row, its name, marks and decoration; a group's title row.
                case ChapterItem i:
                    i.rect = i.btnDefault.rect = i.decoration.rect = new Rect(0, 0, 640, 100);
                    Place((i.lockIcon, 20, 30, 40, 40), (i.chapterName, 80, 20, 460, 60), (i.swordsIcon, 540, 25, 50, 50), (i.iconNext, 590, 30, 40, 40),
                        (i.titleBgLeft, 0, 30, 200, 40), (i.titleBgRight, 440, 30, 200, 40), (i.titleBgEdgeUP, 0, 28, 640, 2),
                        (i.titleBgEdgeDown, 0, 70, 640, 2), (i.itemTitle, 200, 20, 240, 60));
                    break;
                // The build menu's details of a building, over its list (Init puts the parts in con2): the picture, the
                // description, the level and its text, the requirements (the code sets their top), the error or the
                // instant build's tip, the time over the build button (the code moves both to the second column)
                // beside the instant build's price and button; the tutorial's build button hidden.
                case CreatBuilding m:
                    Place((m.con2, 0, 150, 640, 810), (m.st2_l_bg1, 0, 0, 640, 810), (m.st2_l_bg2, 10, 0, 620, 310), (m.st2_l_img, 20, 0, 180, 180),
                        (m.st2_l_description, 220, 0, 400, 100), (m.st2_l_level, 220, 110, 400, 35), (m.st2_l_level_des, 220, 150, 400, 150),
                        (m.st2_requirecon, 20, 320, 600, 0), (m.st2_l_error, 20, 630, 600, 40), (m.sc_l_instanttip, 20, 630, 600, 40), (m.st2_l_time, 140, 680, 200, 40),
                        (m.st2_btn_build, 140, 730, 200, 60), (m.st2_btn_build_fte, 140, 730, 200, 60), (m.st2_l_price, 420, 680, 200, 40),
                        (m.crossIcon, 420, 680, 60, 40), (m.st2_btn_buildnow, 420, 730, 200, 60));
                    m.st2_btn_build_fte.SetVisible(false);
                    break;
                // The requirements' box (its list's height follows its rows): the heads of its columns over the rows;
                // a row: what is needed, how much (a building's prestige under it), what the player has, the mark.
                case RequireContent r:
                    Place((r.sbg_1, 0, 0, 600, 40), (r.sbg_2, 0, 40, 600, 0), (r.l_needTitle, 20, 5, 230, 35), (r.l_needNum, 260, 5, 160, 35),
                        (r.l_have, 430, 5, 170, 35), (r.scroll, 0, 40, 600, 0));
                    break;
                case RequireItem i:
                    i.rect = new Rect(0, 0, 600, 40);
                    Place((i.title, 20, 0, 230, 40), (i.l_required, 260, 0, 160, 40), (i.l_reqPrestige, 260, 25, 160, 15), (i.l_own, 430, 0, 130, 40),
                        (i.l_ownPrestige, 430, 25, 130, 15), (i.l_ok, 565, 5, 30, 30));
                    break;
                // The inventory: its lists under the two bars, the line of an empty one, the sell button at the bottom; the
                // castar shop's bar in its place: the castar and its protection, the help, the refresh button (its gems'
                // icon on its left) and the time to the free one under it.
                case InventoryMenu m:
                    foreach (ScrollList l in new[] { m.generalList, m.speedList, m.attackList, m.productionList, m.chestList, m.castarList,
                            m.generalShopList, m.speedShopList, m.attackShopList, m.productShopList, m.chestShopList })
                        l.rect = new Rect(0, 270, 640, 590);
                    Place((m.emptyBack, 20, 300, 600, 100), (m.empty, 40, 320, 560, 60), (m.sellBg, 0, 865, 640, 95), (m.sellButton, 420, 880, 200, 60),
                        (m.castarShopBg, 10, 870, 350, 85), (m.castarValue, 20, 872, 330, 40), (m.castarProTime, 20, 912, 330, 40), (m.btnHelp, 370, 890, 40, 40),
                        (m.castarBtn, 420, 870, 200, 60), (m.gemsIcon, 430, 885, 30, 30), (m.castarRefresh, 420, 932, 200, 25));
                    break;
                // The inventory's rows (the shop's, the player's items', the castar shop's): the item's picture, name,
                // description and count, the amount's slider and field, the price and the buy (use) button.
                case InventoryObj i:
                    ItemRow(i, i.owned, i.btnDetail, i.frame, i.sliderFrame, i.slider, i.buyCnt);
                    Place((i.priceFrame, 470, 0, 170, 80), (i.price, 480, 5, 150, 25), (i.salePrice, 480, 30, 150, 25), (i.totalPrice, 480, 55, 150, 25),
                        (i.sale, 430, 5, 45, 25), (i.deleteLine, 480, 17, 0, 2), (i.cdFrame, 330, 85, 140, 28), (i.countDown, 335, 88, 130, 25));
                    break;
                case InventoryObj2 i:
                    ItemRow(i, i.owned, i.btnDetail, i.frame, i.sliderFrame, i.slider, i.useCnt);
                    break;
                case CastarShopItem i:
                    ItemRow(i, i.owned, i.btnDetail, i.frame, i.sliderFrame, i.slider, i.buyCnt);
                    Place((i.price, 480, 5, 150, 25), (i.avaliableCount, 480, 40, 150, 25));
                    break;
                // The sale of a kind's items: the castar, the kind and its protection over the items' list, what the sale
                // gives and its buttons; an item's row: its picture, name and count, the slider and field of the count to
                // sell; the sale's confirmation: what it gives and its two buttons.
                case SellItemPopup p:
                    Place((p.castValue, 20, 20, 520, 40), (p.sellType, 20, 60, 520, 40), (p.proTip, 20, 100, 600, 40), (p.bg, 0, 145, 640, 590),
                        (p.sellList, 0, 145, 640, 590), (p.sellTips, 20, 745, 600, 50), (p.sellBtn, 60, 820, 240, 70), (p.cancelBtn, 340, 820, 240, 70));
                    break;
                case SellItem i:
                    i.rect = new Rect(0, 0, 640, 150);
                    Place((i.icon, 10, 10, 100, 100), (i.frame, 10, 10, 100, 100), (i.title, 120, 5, 500, 30), (i.description, 120, 35, 500, 50),
                        (i.owned, 120, 88, 200, 25), (i.slider, 130, 115, 300, 30), (i.useCnt, 450, 110, 120, 40));
                    break;
                case CastarConfirmPopup p:
                    Place((p.sellTip, 40, 300, 560, 160), (p.sellTip3, 40, 470, 560, 60), (p.sellBtn, 60, 560, 240, 70), (p.cancelBtn, 340, 560, 240, 70));
                    break;
                // The gamble: Merlin and his words, the basic / advanced tabs, the nine boxes (their places are the code's)
                // under the mask with the description and the play buttons (their heights are the code's), the prize's name.
                case GambleMenu g:
                    g.toolBar.rect = new Rect(20, 300, 600, 56);
                    Place((g.chaIcon, 10, 150, 150, 145), (g.chaIcon_specEvent, 10, 150, 150, 145), (g.chatFrame, 170, 155, 450, 140), (g.costStatus, 190, 165, 410, 120),
                        (g.lockLabel, 570, 308, 40, 40), (g.btnHelp, 560, 370, 60, 60), (g.lockDescription, 40, 450, 560, 120),
                        (g.boxesComposeObj, 0, 360, 640, 530), (g.giftsComposeObj, 0, 360, 640, 530), (g.labelBackFrame, 0, 360, 640, 530),
                        (g.labelMask, 0, 360, 640, 530), (g.labelMask1, 0, 360, 640, 530), (g.labelMaskFrame, 0, 360, 640, 530),
                        (g.labelDescription, 40, 540, 560, 60), (g.lableDesc_ownToken, 40, 600, 560, 40), (g.labelAdvanceDes, 40, 600, 560, 50),
                        (g.btnPlay, 190, 700, 260, 70), (g.btnBuyAndPlay, 190, 700, 260, 70), (g.btnFreeToken, 190, 700, 260, 70), (g.btnOK, 190, 860, 260, 70),
                        (g.labelIcon1, 130, 500, 100, 100), (g.labelIcon2, 260, 500, 100, 100), (g.labelIcon3, 390, 500, 100, 100),
                        (g.wonComposeObj, 40, 640, 560, 200), (g.giftName, 0, 0, 560, 40), (g.explanationForGift, 0, 40, 560, 150));
                    g.wonComposeObj.component = new UIObject[] { g.giftName, g.explanationForGift };
                    break;
                // The wheel game: its title in the title bar, the spin button on the wheel's centre, the cost in the
                // footer; its prize: a pop-up with its title, the prize's picture and name, and OK.
                case WheelGameMenu w:
                    Place((w.title, 0, 10, 640, 60), (w.btnSpin, 260, 330, 120, 120), (w.lblCost, 20, 880, 600, 60));
                    break;
                case WheelGameAwardPopMenu w:
                    w.rect = new Rect(40, 230, 560, 500);
                    Place((w.title, 20, 20, 520, 60), (w.itemIcon, 210, 110, 140, 140), (w.itemName, 20, 270, 520, 50), (w.btnOK, 170, 380, 220, 70));
                    break;
                // The boosts' pop-up: its title and line over the list; a boost's row: its picture, what it does, the
                // time left (or its alert), the row's button to its details and its arrow.
                case BuffMenu m:
                    Place((m.title, 20, 20, 520, 60), (m.divideLine, 20, 90, 600, 4), (m.scrollList, 0, 100, 640, 840));
                    break;
                case BuffListItem i:
                    Place((i.itemIcon, 20, 15, 90, 90), (i.itemIconMask, 20, 15, 90, 90), (i.itemDescription, 125, 10, 370, 60), (i.leftTimeIcon, 125, 75, 30, 30),
                        (i.leftTime, 160, 75, 330, 30), (i.alert, 125, 75, 370, 30), (i.btnGoto, 0, 0, 640, 120), (i.labelGoto, 560, 35, 50, 50), (i.divideline, 15, 116, 610, 4));
                    break;
                // A boost's page in the list's place: its back button over its scroll view, which stacks the summary (the boost's
                // picture, what it does, the clock and the time left), its groups (a title over the boosts, each a picture, its
                // figure and its time, which the code places), the combat boosts' line and text, and the items' rows with a
                // spacer between them; an item's row: its picture, name and description, the price (and the sale's) over its
                // use (buy and use) button and the count owned under it (the code sets the tops and heights it sets).
                case BuffSubMenu s:
                    s.rect = new Rect(0, 100, 640, 840);
                    Place((s.btnBack, 10, 5, 90, 50), (s.scrollView, 0, 60, 640, 780), (s.summaryCom, 0, 0, 640, 130), (s.icon, 20, 10, 100, 100),
                        (s.description, 130, 10, 490, 60), (s.clockIcon, 130, 80, 30, 30), (s.timer, 165, 80, 300, 30), (s.buffGroup, 0, 0, 640, 140),
                        (s.buffGroup.header, 0, 0, 640, 40), (s.buffGroup.title, 20, 0, 600, 40), (s.buffGroup.back, 0, 40, 640, 100), (s.buffGroup.icon, 0, 0, 60, 60),
                        (s.buffGroup.tip, 0, 0, 100, 30), (s.buffGroup.timer, 0, 0, 170, 30), (s.line2, 20, 0, 600, 4), (s.description2, 20, 0, 600, 60), (s.blankErea, 0, 0, 640, 10));
                    break;
                case BuffSubMenuItem i:
                    Place((i.sub_bg, 0, 0, 640, 160), (i.sub_icon, 20, 30, 100, 100), (i.sub_name, 130, 5, 320, 35), (i.sub_des, 130, 40, 320, 100),
                        (i.sub_btn, 460, 40, 160, 60), (i.sub_own, 460, 125, 160, 30), (i.sub_diomand, 460, 8, 30, 30), (i.sub_gem, 495, 15, 60, 25),
                        (i.sub_deleteLine, 495, 20, 0, 2), (i.sub_salePrice, 560, 15, 60, 25), (i.sub_saleIcon, 410, 10, 45, 25));
                    break;
                // A speed-up: its title, the time left and its bar, the instant finish and the gems, the items' list; an
                // item's row: its picture, name, description, count (or price) and the use (buy and use) button.
                case SpeedUpMenu m:
                    Place((m.title, 20, 20, 520, 60), (m.timeIconLabel, 30, 95, 40, 40), (m.timeTxtLabel, 80, 95, 240, 40), (m.instantFinishBtn, 330, 90, 290, 50),
                        (m.crossIcon, 330, 100, 40, 30), (m.percentBar, 30, 145, 580, 30), (m.l_gem_label, 30, 185, 100, 30), (m.l_gem, 130, 185, 200, 30),
                        (m.separateLine1, 20, 225, 600, 4), (m.listView, 0, 235, 640, 715));
                    break;
                case SpeedUpItem i:
                    Place((i.icon, 10, 10, 100, 100), (i.title, 120, 10, 340, 30), (i.description, 120, 45, 340, 45), (i.cntLabel, 120, 92, 200, 25),
                        (i.price, 480, 10, 150, 30), (i.sale, 430, 10, 45, 30), (i.salePrice, 480, 40, 150, 25), (i.deleteLine, 480, 25, 0, 2), (i.btnSelect, 480, 65, 150, 50));
                    break;
                // The academy's technologies (the list, a technology's page) under its tabs; a technology's and an artifact
                // kind's row: its picture, name and description.
                case TechnologyList l:
                    l.rect = new Rect(0, 210, 640, 750);
                    break;
                // A technology's page: its back button, name, picture and description; one of its four status boxes
                // (the code shows one) over the requirements (the code sets their top): the time over the research
                // button beside the instant research's price and button; the research under way (its line, time, cancel
                // and speed-up buttons); the line why it cannot; the instant research's tip beside its button.
                case TechnologyContent t:
                    t.rect = new Rect(0, 210, 640, 750);
                    t.status_con1.component = new UIObject[] { t.l_cm_time, t.btn_research, t.l_price, t.crossIcon, t.btn_instantResearch };
                    t.status_con2.component = new UIObject[] { t.l_up_status, t.l_up_time, t.btn_cancel, t.btn_speedup };
                    t.status_con3.component = new UIObject[] { t.l_bg, t.l_notmet };
                    t.status_con4.component = new UIObject[] { t.l_instanttip, t.l_price, t.crossIcon, t.btn_instantResearch };
                    t.status_con1.rect = t.status_con2.rect = t.status_con3.rect = t.status_con4.rect = new Rect(0, 195, 640, 85);
                    Place((t.btn_back, 10, 0, 90, 50), (t.l_title, 110, 0, 510, 45), (t.l_icon, 20, 55, 130, 130), (t.l_description, 170, 55, 450, 130),
                        (t.l_cm_time, 100, 0, 220, 30), (t.btn_research, 100, 30, 220, 50), (t.l_price, 360, 0, 220, 30), (t.crossIcon, 360, 0, 40, 30),
                        (t.btn_instantResearch, 360, 30, 220, 50), (t.l_up_status, 20, 0, 300, 30), (t.l_up_time, 20, 35, 300, 30),
                        (t.btn_cancel, 330, 30, 140, 50), (t.btn_speedup, 480, 30, 140, 50), (t.l_bg, 0, 0, 640, 85), (t.l_notmet, 20, 10, 600, 65),
                        (t.l_instanttip, 20, 0, 330, 85), (t.clone_requirecon, 20, 285, 600, 0));
                    break;
                case TechnologyItem i:
                    Place((i.l_img, 10, 10, 100, 100), (i.l_title, 120, 10, 420, 35), (i.l_description, 120, 50, 420, 60), (i.btn_right, 550, 35, 70, 50));
                    break;
                case ArtifactCategoryItem i:
                    Place((i.lbl_icon, 10, 10, 100, 100), (i.lblTitle, 120, 10, 420, 35), (i.lblDes, 120, 50, 420, 60), (i.btnNext, 550, 35, 70, 50));
                    break;
                // The settings popup: its title and the list of its items (a row each) under it, over the whole popup; the
                // pages its items open cover it too, with their title and back button at the top. The page that offers
                // an account: its texts, its two items (create, sign in) and the button to go on as a guest.
                case PlayerSetting s:
                    s.mask.rect = s.settingContent.rect = new Rect(0, 0, 640, 960);
                    Place((s.title, 20, 15, 520, 60), (s.line, 20, 85, 600, 4), (s.backLabel2, 0, 95, 640, 845), (s.scroll, 0, 95, 640, 845));
                    foreach (SubMenu m in PartsOf(s).OfType<SubMenu>()) {
                        Place((m, 0, 0, 640, 960), (m.title, 110, 15, 420, 60), (m.btnBack, 10, 10, 90, 60));
                        int k = 0;
                        foreach (SoundItem i in PartsOf(m).OfType<SoundItem>()) Place((i, 20, 125 + 100 * k++, 600, 100));
                    }
                    s.chooseLanguage.langList.rect = new Rect(0, 90, 640, 760);
                    break;
                // The chat's user settings: the blocked or ignored players' list under the tabs and the box at the bottom
                // that holds the switch for alliance invitations (its prefab composes the box of its two parts).
                case UserSettingMenu u:
                    u.invitation.component = new UIObject[] { u.invitationBg, u.invitationRecvEnable };
                    Place((u.scrollList, 0, 210, 640, 630), (u.noUserSetting, 20, 400, 600, 60), (u.invitation, 0, 840, 640, 120),
                        (u.invitationBg, 0, 0, 640, 120), (u.invitationRecvEnable, 20, 10, 600, 100));
                    break;
                case SoundItem i:
                    Place((i.l_text, 20, 0, 370, 100), (i.b_switch, 400, 25, 180, 50), (i.line, 0, 98, 600, 2));
                    i.b_switch.textRectOn = i.b_switch.textRectOff = new Rect(0, 0, 180, 50);
                    break;
                case PrivetorId p:
                    Place((p.logo, 20, 90, 600, 120), (p.privetorDesc, 40, 215, 560, 80), (p.line, 20, 300, 600, 2), (p.advertise, 40, 310, 400, 40),
                        (p.bonus1, 40, 355, 400, 35), (p.bonus2, 40, 395, 400, 35), (p.bonus3, 40, 435, 400, 35), (p.lblGem, 460, 330, 140, 140),
                        (p.post, 40, 480, 560, 40), (p.backLabel, 0, 530, 640, 240), (p.creat, 0, 530, 640, 120), (p.manageId, 0, 650, 640, 120),
                        (p.btnContinue, 170, 800, 300, 60));
                    break;
                // The profile's tabs: the details' parts stand in the menu's grid (the details cover the menu), the cities'
                // and the worlds' lists under the tabs.
                case PlayerInfo p:
                    p.detailTab.rect = new Rect(0, 0, 640, 960);
                    p.cityList.rect = p.worldList.rect = new Rect(0, 210, 640, 750);
                    p.btnSetting.txt = fortress.Data.getArString("Common.Settings_Title");
                    p.btnHelp.txt = fortress.Data.getArString("Settings.Help");
                    p.btnItems.txt = fortress.Data.getArString("Common.Inventory");
                    break;
                // The knights' hall: a knight's row (its picture, name, level, experience, figures and its buttons) and a post's
                // row (its picture and flag, the post, its effect, who holds it, the salary and the assign button).
                case GeneralItem i:
                    Place((i.genIcon, 10, 10, 100, 100), (i.genIcon.frame, 0, 0, 100, 100), (i.genIcon.icon, 0, 0, 100, 100), (i.flag, 10, 10, 30, 30),
                        (i.title, 120, 5, 270, 32), (i.levelIcon, 395, 5, 30, 30), (i.description, 425, 5, 60, 32), (i.experience, 120, 40, 200, 28),
                        (i.percentBar, 120, 72, 200, 16), (i.attackIcon, 330, 40, 30, 30), (i.attackContent, 360, 40, 60, 30), (i.healthIcon, 330, 78, 30, 30),
                        (i.healthContent, 360, 78, 60, 30), (i.troopCntIcon, 420, 40, 65, 30), (i.tacticalCntIcon, 420, 78, 65, 30),
                        (i.btnSelect, 490, 5, 140, 34), (i.dressBtn, 490, 43, 140, 34), (i.skillBtn, 490, 81, 140, 34), (i.line, 0, 118, 640, 2));
                    break;
                case PositionItem i:
                    Place((i.bgLabel, 0, 0, 640, 120), (i.icon, 10, 10, 100, 100), (i.flag, 10, 10, 30, 30), (i.title, 120, 5, 110, 28), (i.titleContent, 230, 5, 240, 28),
                        (i.description, 120, 33, 110, 28), (i.descriptionContent, 230, 33, 400, 28), (i.incumbent, 120, 61, 110, 28), (i.incumbentContent, 230, 61, 240, 28),
                        (i.salaryDes, 120, 89, 350, 28), (i.btnSelect, 480, 65, 150, 45), (i.separateLine, 0, 118, 640, 2));
                    break;
                // A post's choice of a knight (over the whole screen) and a knight's row there; a knight's experience items
                // (the menu is 590 wide from Init) and an item's row: its picture, name, text, count, price and button.
                case AssignGeneralMenu a:
                    Place((a.title, 20, 20, 520, 60), (a.separateLine, 20, 90, 600, 4), (a.listView, 0, 100, 640, 840), (a.noGeneralLabel, 20, 300, 600, 60));
                    break;
                case AssignGeneralItem i:
                    Place((i, 0, 0, 640, 120), (i.bgLabel, 0, 0, 640, 120), (i.genIcon, 10, 10, 100, 100), (i.genIcon.frame, 0, 0, 100, 100), (i.genIcon.icon, 0, 0, 100, 100),
                        (i.title, 120, 10, 320, 35), (i.description, 120, 45, 200, 30), (i.salaryLabel, 120, 80, 320, 30), (i.btnSelect, 470, 35, 150, 50), (i.separateLine, 0, 118, 640, 2));
                    break;
                case GenExpBoostMenu g:
                    Place((g.title, 20, 20, 480, 60), (g.lineLabel, 20, 85, 550, 4), (g.listView, 10, 95, 570, 550), (g.labelMaxLevl, 20, 300, 550, 60));
                    break;
                case GenExpBoostItem i:
                    Place((i, 0, 0, 570, 120), (i.bgLabel, 0, 0, 570, 120), (i.icon, 10, 10, 100, 100), (i.title, 120, 5, 300, 35), (i.description, 120, 40, 300, 45),
                        (i.cntLabel, 120, 88, 200, 28), (i.price, 430, 10, 130, 30), (i.salePrice, 430, 10, 130, 30), (i.deleteLine, 430, 25, 60, 2),
                        (i.sale, 380, 10, 50, 30), (i.btnSelect, 430, 55, 130, 50));
                    break;
                // The blacksmith's equipment: the gear kinds' tabs under the menu's tabs, the kinds' lists under them, the bottom bar
                // with the storage count and the sell and cancel buttons (drawn in the menu's space, the buttons in the tab's), an arm's tip over them.
                case BlackSmithEquipTab t:
                    Place((t, 0, 0, 640, 960), (t.equipKindsToolbar, 20, 210, 600, 56), (t.lblMaskScrollist, 0, 270, 640, 560), (t.lockedPrompt, 20, 500, 600, 40),
                        (t.toastText, 20, 780, 600, 40), (t.bottomBg, 0, 840, 640, 90), (t.storageCnt, 20, 855, 220, 60), (t.cntAddBg, 245, 865, 40, 40),
                        (t.storageCntAddBtn, 245, 865, 40, 40), (t.btnSell, 420, 855, 200, 60), (t.btnCancel, 210, 855, 200, 60));
                    foreach (ScrollList l in t.equipScrollLists) l.rect = new Rect(0, 270, 640, 560);
                    PlaceTip(t.tip);
                    break;
                // An arm's row there: its check box (when selling: the arm moves right by xOffset), its lock, and the arm (its
                // picture, name, owner, figures, skills and the button to strengthen it).
                case BlackSmithEquipItem i:
                    KnightInfoEquipItem arm = i.equipItem;
                    i.xOffset = 60;
                    Place((i, 0, 0, 640, 150), (i.sellBtn, 5, 50, 50, 50), (i.armNewTag, 10, 5, 60, 25), (i.nameBg, 130, 5, 300, 32), (i.lockBtn, 570, 5, 60, 50),
                        (arm, 0, 0, 560, 150), (arm.itemIcon, 10, 10, 100, 100), (arm.itemIcon.btn, 0, 0, 100, 100), (arm.itemIcon.icon, 0, 0, 100, 100),
                        (arm.itemIcon.star, 0, 75, 100, 25), (arm.itemName, 130, 5, 300, 32), (arm.itemOwner, 130, 38, 300, 28), (arm.nullItemPrompt, 130, 38, 300, 28),
                        (arm.itemPropAttack, 130, 70, 100, 28), (arm.itemPropLife, 235, 70, 100, 28), (arm.itemPropTroopsLimit, 340, 70, 100, 28),
                        (arm.skillBGLabel, 130, 102, 420, 40), (arm.reinforceBtn, 440, 40, 120, 45), (arm.lockBtn, 570, 5, 60, 50), (arm.sellBtn, 5, 50, 50, 50));
                    for (int k = 0; k < arm.skillProps.Length; k++) arm.skillProps[k].rect = new Rect(130 + 105 * k, 102, 100, 40);
                    arm.reinforceBtn.txt = fortress.Data.getArString("Gear.Enhance");
                    break;
                // An arm's page (from its Enhance button): the arm (its picture, name, figures, owner), its skills and their
                // figures, then the ways on (level up, strengthen, jewels) one under another from y 387 (the code's), each with
                // its picture, title, text and button (the page's own buttons, which it puts in them).
                case ArmJumpPage j:
                    Place((j.attrBg, 0, 150, 640, 230), (j.mainItem, 20, 160, 100, 100), (j.mainItem.btn, 0, 0, 100, 100), (j.mainItem.icon, 0, 0, 100, 100),
                        (j.nameBg, 130, 160, 490, 40), (j.armname, 140, 160, 480, 40), (j.attack, 140, 205, 40, 30), (j.attackText, 185, 205, 100, 30),
                        (j.life, 290, 205, 40, 30), (j.lifeText, 335, 205, 100, 30), (j.trooplimit, 440, 205, 40, 30), (j.trooplimitText, 485, 205, 100, 30),
                        (j.hero, 140, 240, 120, 30), (j.heroName, 265, 240, 350, 30), (j.line1, 20, 272, 600, 2), (j.desc, 20, 275, 600, 40), (j.metalLine, 0, 382, 640, 4));
                    for (int k = 0; k < j.skills.Length; k++) Place((j.skills[k], 20 + 150 * k, 318, 140, 35), (j.incProps[k], 20 + 150 * k, 352, 140, 28));
                    for (int k = 0; k < j.jumpItems.Length; k++) {
                        ArmJumpItem item = j.jumpItems[k];
                        item.curDest = (ArmJumpItem.Destination)k;
                        Place((item, 0, 387, 640, 150), (item.iconBg, 10, 10, 130, 130), (item.icon, 10, 10, 130, 130), (item.title, 150, 10, 300, 40),
                            (item.description, 150, 55, 300, 85), (item.line, 0, 148, 640, 2));
                    }
                    Place((j.btnUpgrade, 460, 50, 160, 60), (j.btnEnhance, 460, 50, 160, 60), (j.btnEmbed, 460, 50, 160, 60));
                    j.btnUpgrade.txt = fortress.Data.getArString("Gear.Upgrade");
                    j.btnEnhance.txt = fortress.Data.getArString("Gear.Enhance");
                    j.btnEmbed.txt = fortress.Data.getArString("Gear.Embed");
                    break;
                // A knight's gear (GearMenu's first tab, GearEquipment): the knight's panel (his picture and figures, the five
                // slots round him, by category - 1: sword, pants, helmet, shield, armour; the arrows, the mount), the arm kinds'
                // arc and the sort row over the list of arms along the bottom (a tile an arm: the menu's item), and an arm's tip
                // (its name, picture, figures, skills and buttons) over the screen.
                case GearMenu m:
                    var ge = (GearEquipment)m.tabControl.Items[0];
                    KnightPanel kp = ge.panel;
                    Rect[] slots = { new(130, 140, 120, 120), new(260, 280, 120, 120), new(260, 0, 120, 120), new(390, 140, 120, 120), new(260, 140, 120, 120) };
                    ge.KnightArmDestinations = slots;
                    ge.TileRects = ge.OnHoldTileRects = slots.Select(s => s.size).ToArray();
                    ge.weaponsView.horizontal = true;
                    Label[] bgs = { kp.swordSlotBg, kp.hoodLeftBg, kp.ringSlotBg1, kp.shieldSlotBg, kp.ringSlotBg2 }, icons = { kp.swordSlotIcon, kp.hoodSlotIcon, kp.ring1SlotIcon, kp.shieldSlotIcon, kp.ring2SlotIcon };
                    for (int n = 0; n < slots.Length; n++) bgs[n].rect = icons[n].rect = kp.lightEdges[n].rect = slots[n];
                    Label[] figures = { kp.level, kp.leveltxt, kp.attack, kp.attacktxt, kp.life, kp.lifetxt, kp.troop, kp.troopTxt, kp.tactical, kp.tacticalTxt };
                    for (int n = 0; n < figures.Length; n++) figures[n].rect = new Rect(n % 2 * 35 + 10, 120 + n / 2 * 35, n % 2 * 50 + 30, 30);
                    foreach (UIObject o in new UIObject[] { kp.mountBg, kp.mountSlotIcon, kp.mountIcon, kp.mountFrame, kp.mountHungryEff, kp.mountRareLab, kp.mountIconBtn }) o.rect = new Rect(520, 0, 110, 110);
                    for (int n = 0; n < ge.arcSelectControl.items.Length; n++) ge.arcSelectControl.items[n].rect = new Rect(n * 160, 0, 155, 45);
                    Place((ge, 0, 210, 640, 750), (kp, 0, 210, 640, 480), (kp.photo, 10, 0, 110, 110), (kp.photo.icon, 0, 0, 110, 110), (kp.photo.frame, 0, 0, 110, 110),
                        (kp.detail, 10, 300, 110, 45), (kp.mountBtn, 520, 115, 110, 45), (kp.leftArrow, 10, 420, 60, 55), (kp.rightArrow, 570, 420, 60, 55),
                        (kp.knightOutsideStatus, 130, 420, 380, 40), (ge.skillButton, 520, 380, 110, 45), (ge.arcSelectControl, 0, 695, 640, 45),
                        (ge.sequenceButton, 10, 745, 150, 40), (ge.CurrentItem, 170, 745, 150, 40), (ge.sortButton, 330, 745, 150, 40), (ge.rareTxt, 490, 745, 140, 40),
                        (ge.scrollUpTiao, 0, 785, 640, 10), (ge.scrollBackground, 0, 790, 640, 170), (ge.flash, 0, 790, 640, 170), (ge.weaponsView, 0, 800, 640, 150),
                        (m.item, 0, 0, 128, 128), (m.item.btn, 0, 0, 128, 128), (m.item.star, 4, 100, 120, 24), (m.star, 4, 100, 120, 24),
                        (m.item.enhanceLvIcon, 4, 4, 40, 24), (m.item.enhanceLevel, 4, 4, 40, 24));
                    PlaceTip(ge.tip);
                    break;
                // A kind's artifacts (drawn in the museum's place): the back button and the kind's name over their list; an
                // artifact's row: its picture, name and the pieces it needs (a box), how often it may be claimed and the
                // claim button, the count to claim and what it costs (a box).
                case ArtifactDetailScrollView v:
                    Place((v.title, 110, 215, 420, 50), (Part(v, "btnBack"), 10, 210, 90, 60), (Part(v, "desLabel"), 20, 280, 600, 80), (Part(v, "scrollView"), 0, 280, 640, 670));
                    break;
                case ArtifactDetailItem i:
                    i.rect = new Rect(0, 0, 640, 260);
                    var info = (ComposedUIObj)Part(i, "composedUiObj_info");
                    var batch = (ComposedUIObj)Part(i, "composedUiObj_slider");
                    info.component = new[] { "lbl_name", "lbl_req1", "lbl_req2", "lbl_req3", "lbl_more" }.Select(n => Part(i, n)).ToArray();
                    batch.component = new UIObject[] { i.sliderFrame, i.slider, i.changeCnt }.Concat(new[] { "lbl_sp1", "lbl_sp2", "lbl_sp3", "lbl_more2" }.Select(n => Part(i, n))).ToArray();
                    for (int n = 0; n < 5; n++) info.component[n].rect = new Rect(0, 5 + 30 * n, 350, 30);
                    for (int n = 3; n < 7; n++) batch.component[n].rect = new Rect(120 + 170 * (n - 3), 55, n < 6 ? 170 : 40, 30);
                    Place((Part(i, "lbl_icon"), 10, 10, 100, 100), (Part(i, "btnPic"), 10, 10, 100, 100), (i.texLabel, 10, 115, 100, 30), (Part(i, "lbl_x"), 80, 80, 30, 30),
                        (info, 120, 0, 350, 160), (Part(i, "btnClaim"), 480, 20, 150, 50), (Part(i, "lb_available"), 480, 80, 150, 60), (batch, 0, 160, 640, 100),
                        (i.sliderFrame, 120, 5, 260, 40), (i.slider, 130, 10, 240, 30), (i.changeCnt, 390, 5, 80, 40));
                    break;
                // An artifact's claim (a pop-up whose top and height are the code's): the artifact's name, picture and description,
                // its mark, the line, the requirement and the pieces' box with their rows, and the claim button (the code stacks
                // them under the picture); a piece's row: its picture and mark, name (a gear's), description (a gear's rarity),
                // the count owned (and a gear's Select) and its separator.
                case ArtifactPopup p:
                    p.rect = new Rect(20, 0, 600, 960);
                    ArtifactItemDetail ad = p.artifact;
                    PieceItemDetail pr = ad.gearPiecePrefab;
                    ad.rect = new Rect(0, 70, 600, 400);
                    Place((ad.lblBg, 140, 0, 440, 40), (ad.lbl_icon, 20, 0, 100, 100), (ad.lblDes, 140, 45, 440, 55), (ad.lbl_x, 0, 0, 30, 30), (ad.line, 20, 0, 560, 4),
                        (ad.requireLabel, 20, 0, 560, 30), (ad.piecesBg, 10, 0, 580, 0), (ad.pieceList, 10, 0, 580, 0), (ad.btnClaim, 200, 0, 200, 60),
                        (pr.lblIcon, 10, 15, 90, 90), (pr.iconState, 75, 80, 30, 30), (pr.lblName, 115, 10, 300, 35), (pr.labelArmName, 115, 10, 300, 35),
                        (pr.lblDes, 115, 45, 300, 65), (pr.texLabel, 115, 45, 300, 30), (pr.lblOwn, 420, 10, 150, 35), (pr.btnSelect, 420, 55, 150, 50), (pr.labelSeparator, 10, 116, 560, 4));
                    break;
                // A building's details under the menu's tabs: the picture, the description, the next level's title and text
                // (and the help button) over the status (its line and time over the two buttons, which the code moves to its columns, the instant
                // build's price; the error's line over them), the requirements under them (the code sets their top) with the
                // salvage and demolish buttons under those.
                case StandardBuildingContent b:
                    b.rect = new Rect(0, 180, 640, 700);
                    b.content.rect = new Rect(0, 56, 640, 180);
                    b.statuscon.rect = new Rect(0, 240, 640, 120);
                    Place(b.content, "img_building", 20, 0, 170, 170);
                    Place(b.content, "l_description", 200, 0, 360, 75);
                    Place(b.content, "l_title2", 200, 80, 420, 30);
                    Place(b.content, "l_content2", 200, 110, 420, 70);
                    Place(b.content, "btn_destroy", 20, 0, 200, 60);
                    Place(b.content, "btn_deconstruct", 420, 0, 200, 60);
                    Place(b.statuscon, "l_status", 20, 0, 400, 30);
                    Place(b.statuscon, "l_time", 20, 30, 500, 30);
                    Place(b.statuscon, "l_price", 352, 30, 250, 30);
                    Place(b.statuscon, "btn_ac1", 140, 62, 200, 50);
                    Place(b.statuscon, "btn_ac2", 352, 62, 200, 50);
                    Place((b.sc_l_err, 20, 240, 370, 106), (b.btnHelp, 570, 56, 50, 50));
                    break;
            }
        }

        // An arm's tip (the knight's gear page's, the blacksmith's): its place (baseRect) and its paper's (backPosXWidth: x and
        // width), its parts in it.
        static void PlaceTip(GearInformationTip tip) {
            typeof(GearInformationTip).GetField("baseRect", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(tip, new Rect(20, 170, 600, 620));
            typeof(GearInformationTip).GetField("backPosXWidth", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(tip, new Vector2(0, 600));
            foreach (var (n, x, y, w, h) in new[] { ("frameLabel", 0, 0, 600, 620), ("titleBg", 0, 0, 600, 60), ("armname", 20, 10, 480, 40), ("closeBtn", 520, 0, 80, 60),
                ("image", 20, 70, 120, 120), ("star", 20, 195, 120, 25), ("attack", 160, 75, 30, 30), ("attackText", 195, 75, 160, 30), ("life", 160, 110, 30, 30),
                ("lifeText", 195, 110, 160, 30), ("trooplimit", 160, 145, 30, 30), ("trooplimitText", 195, 145, 160, 30), ("heroText", 160, 180, 420, 30),
                ("require", 160, 215, 420, 30), ("description", 20, 250, 560, 30), ("scrollBg", 20, 285, 560, 250), ("scrollView", 20, 285, 560, 250),
                ("btnWear", 20, 550, 135, 55), ("btnUpgrade", 165, 550, 135, 55), ("btnEnhance", 310, 550, 135, 55), ("btnEnbed", 455, 550, 135, 55) })
                Part(tip, n).rect = new Rect(x, y, w, h);
        }

        // A part the class keeps to itself ([SerializeField] private).
        static UIObject Part(object owner, string field) => (UIObject)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        static void Place(params (UIObject part, float x, float y, float w, float h)[] parts) {
            foreach (var p in parts) p.part.rect = new Rect(p.x, p.y, p.w, p.h);
        }

        static void ItemRow(ListItem r, UIObject owned, UIObject detail, UIObject frame, UIObject sliderFrame, UIObject slider, UIObject count) {
            r.rect = new Rect(0, 0, 640, 150);
            Place((r.icon, 10, 10, 100, 100), (frame, 10, 10, 100, 100), (detail, 10, 115, 100, 30), (r.title, 120, 5, 300, 30), (r.description, 120, 35, 340, 50),
                (owned, 120, 88, 200, 25), (sliderFrame, 120, 115, 240, 30), (slider, 130, 115, 220, 30), (count, 370, 112, 90, 36), (r.btnSelect, 480, 85, 150, 50));
        }

        static void Place(ComposedUIObj box, string id, float x, float y, float w, float h) => box.getChildByID(id).rect = new Rect(x, y, w, h);

        // A building's details (StandardBuildingContent) find the parts of its content and status
        // boxes by their objects' names (getChildByID): those parts stand on children of those names,
        // in their box's list.
        static void ComposeBuildingContent(GameObject go, StandardBuildingContent b) {
            b.content.component = new UIObject[] {
                Named(go, b, "l_description", null), Named(go, b, "l_title1", "con_title1"), Named(go, b, "l_content1", "con_tc1"),
                Named(go, b, "l_title2", "con_title2"), Named(go, b, "l_content2", "con_tc2"), Named(go, b, "img_building", "con_img"),
                Named(go, b, "btn_destroy", "con_btn_destroy"), Named(go, b, "btn_deconstruct", "con_btn_desconstruct"),
            };
            b.statuscon.component = new UIObject[] {
                Named(go, b, "l_bg", "sc_l_bg"), Named(go, b, "l_status", "sc_l_status"), Named(go, b, "l_time", "sc_l_time"),
                Named(go, b, "l_price", "sc_l_price"), Named(go, b, "btn_ac1", "sc_btn1"), Named(go, b, "btn_ac2", "sc_btn2"),
            };
        }

        // The part of the field (a new Label where there is none) on a child object named id.
        static UIObject Named(GameObject go, Component owner, string id, string field) {
            FieldInfo f = field == null ? null : owner.GetType().GetField(field);
            GameObject child = Child(go, id);
            var part = (UIObject)child.AddComponent(f?.FieldType ?? typeof(Label));
            f?.SetValue(owner, part);
            Wire(child, part, 1);
            return part;
        }
    }
}
