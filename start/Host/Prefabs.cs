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
            Type type = ComponentType(TableName(key)) ?? ComponentType(name);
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
        // menu opens and which is the pane's popMenuPane; null (a blank placeholder) when no class has the name.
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
                GameObject content = Child(go, name);
                Component pane = content.AddComponent(type);
                typeof(NGUIPopMenuPane).GetField("contentPane", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(frame, pane);
                Parts(go, frame);
                Parts(content, pane);
            } else Parts(go, go.AddComponent(type));
            return go;
        }

        // Each empty serialized field of the pane's classes that names a widget part gets it: a GameObject or
        // Transform field a child object of its name, a field of a widget type of the NGUI stand-in a child
        // holding that widget, a GameObject field named as a prefab (itemPrefab) an empty prefab of its own,
        // a field of the type of a component above the pane (a content pane's frame) that component.
        static void Parts(GameObject go, Component c) {
            for (Type t = c.GetType(); t != null && t.Assembly == game; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    Type ft = f.FieldType;
                    if (!typeof(UnityEngine.Object).IsAssignableFrom(ft) || (UnityEngine.Object)f.GetValue(c) != null) continue;
                    object part = ft == typeof(GameObject) ? (f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 ? Prefab(f.Name, null) : Child(go, f.Name))
                        : ft == typeof(Transform) ? Widget(Child(go, f.Name), c.GetType().Name + "." + f.Name).transform
                        : (ft.Assembly == ngui || ft.BaseType?.Assembly == ngui) && typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract ? Child(go, f.Name).AddComponent(ft)
                        : ft.Assembly == game && !ft.IsAbstract && ft != c.GetType() && f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 ? ItemPrefab(f.Name, ft)
                        : typeof(Component).IsAssignableFrom(ft) ? Above(go, ft) : null;
                    if (part != null) f.SetValue(c, part);
                }
        }

        static readonly Assembly ngui = typeof(UIWidget).Assembly;

        // The widget a pane's part object holds where the pane reads it from the object: the shop's rows' table.
        static readonly System.Collections.Generic.Dictionary<string, Type> PartWidgets = new() {
            ["PaymentMenuCS.uiTableTf"] = typeof(UITable),
        };

        static GameObject Widget(GameObject part, string field) {
            if (PartWidgets.TryGetValue(field, out Type widget)) part.AddComponent(widget);
            return part;
        }

        // A pane's item prefab of a class of the game's (the shop's blue-light row): a prefab of its own
        // holding that class with its widget parts.
        static Component ItemPrefab(string name, Type type) {
            Component item = Prefab(name, type).GetComponent(type);
            Parts(item.gameObject, item);
            return item;
        }

        // The menus of MenuMgr's table that show a widget-UI pane (their prefab: a KOMNGUIMenu whose
        // NGUIMenuContainer copies the pane's prefab): the pane that the same screen's NGUIMenuPaneName
        // opens, or the pane that names the menu (the siege report's view pops "AllianceWarReportPopMenu").
        static readonly System.Collections.Generic.Dictionary<string, string> MenuPanes = new() {
            ["AllianceWarMenu"] = "AllianceWarInfoPane", ["AllianceWarReportPopMenu"] = "AllianceWarReportView",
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
            ["BarrackMenu.troopItem"] = (typeof(TroopItem), new string[0]),
            ["BarrackMenu.trainArray"] = (typeof(TrainItem), new string[0]),
            ["WallTroops.troopItem"] = (typeof(WallTroopItem), new string[0]),
            ["InventoryMenu.itemTemplate"] = (typeof(InventoryObj), new string[0]),
            ["InventoryMenu.myItemTemplate"] = (typeof(InventoryObj2), new string[0]),
            ["InventoryMenu.myBulkItemTemplate"] = (typeof(InventoryObj2), new string[0]),
            ["InventoryMenu.castarShopItemTemplate"] = (typeof(CastarShopItem), new string[0]),
        };

        // A menu's field that stands for a part its prefab shares with another field: the inventory's
        // shop / my-items bar is the tabs that ComposedMenu draws.
        static readonly System.Collections.Generic.Dictionary<string, string> SharedParts = new() {
            ["InventoryMenu.itemShop"] = "titleTab",
        };

        // The prefabs a part copies (a GameObject field) and the GUI part each holds: the score's digits.
        static readonly System.Collections.Generic.Dictionary<string, Type> PrefabFields = new() {
            ["PVEScore.numberPrefab"] = typeof(Label),
        };

        // Each empty GUI part gets its component, and that component's own parts theirs (a few levels deep).
        static void Wire(GameObject go, Component c, int depth) {
            if (depth > 6) return;
            for (Type t = c.GetType(); t != null && t.Assembly == game; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (f.FieldType.IsArray) { WireArray(go, c, f, depth); continue; }
                    // A material the prefab gives a part (a jewel label's) is a plain one of its own.
                    if (f.FieldType == typeof(Material) && f.GetValue(c) == null) { f.SetValue(c, new Material((Shader)null)); continue; }
                    if (f.FieldType == typeof(GameObject) && PrefabFields.TryGetValue(t.Name + "." + f.Name, out Type held) && (GameObject)f.GetValue(c) == null)
                        f.SetValue(c, Prefab(f.Name, held));
                    if (!typeof(UIObject).IsAssignableFrom(f.FieldType) || f.FieldType.IsAbstract || (UnityEngine.Object)f.GetValue(c) != null) continue;
                    // A template that the menu copies (clone_menuHead, prefabEquipItem) is a prefab of its own.
                    // Any other part stands on a child of its name (a copy of it copies that child alone).
                    GameObject holder = f.Name.StartsWith("clone_") || f.Name.StartsWith("prefab") ? EngineHost.CreatePrefab(f.Name) : Child(go, f.Name);
                    bool own = ItemTemplates.TryGetValue(t.Name + "." + f.Name, out var item);
                    Component part = holder.AddComponent(own ? item.type : f.FieldType);
                    // Disabled, as in the prefab: the menu updates its parts (an alliance tab before its Init has nothing to update).
                    ((Behaviour)part).enabled = false;
                    f.SetValue(c, part);
                    if (part is NGUITabContainer tab && TabPanes.TryGetValue(f.Name, out string pane)) TabPane(tab, pane);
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
            Layout(c);
        }

        // An empty list of GUI parts (a gear tip's skill and jewel rows, the blacksmith's lists) holds as
        // many parts as the prefab's: the count of what they show (PartCounts), else four (an arm's skills
        // and jewel sockets).
        static void WireArray(GameObject go, Component c, FieldInfo f, int depth) {
            Type e = f.FieldType.GetElementType();
            if ((f.GetValue(c) as Array)?.Length > 0) return;
            int count = PartCounts.TryGetValue(c.GetType().Name + "." + f.Name, out int n) || PartCounts.TryGetValue(c.GetType().Name, out n) ? n : 4;
            // A list of pictures (a gear kind's icons) where the prefab gives the list's count: blank placeholders.
            if (e == typeof(Texture) && PartCounts.ContainsKey(c.GetType().Name)) {
                f.SetValue(c, Enumerable.Range(0, count).Select(i => (Texture)new Texture2D(8, 8) { name = f.Name + i }).ToArray());
                return;
            }
            if (!typeof(UIObject).IsAssignableFrom(e) || e.IsAbstract) return;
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
        // widget parts. The academy's skill library and the stables' mounts and souls.
        static readonly System.Collections.Generic.Dictionary<string, string> TabPanes = new() {
            ["knightSkillLibTab"] = "KnightSkillLibraryTabPane", ["mountTab"] = "MountListTabPane", ["soulsTab"] = "MountSoulsTabPane",
        };

        // The game's own parts the pane names, and theirs (a few levels deep): a controller (the skill
        // library's) on the pane's object, others (tab buttons, a mount's details) on a child of their name
        // with their widget parts.
        static void TabPane(NGUITabContainer tab, string name) {
            GameObject go = EngineHost.CreatePrefab(name);
            OwnParts(go, go.AddComponent(game.GetTypes().First(t => t.Name == name)), 0);
            typeof(NGUIContainer).GetField("nguiPrefab", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(tab, go);
        }

        static void OwnParts(GameObject go, Component c, int depth) {
            Parts(go, c);
            if (depth > 4) return;
            for (Type t = c.GetType(); t != null && t.Assembly == game; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && f.FieldType.Assembly == game && typeof(Component).IsAssignableFrom(f.FieldType)
                            && !f.FieldType.IsAbstract && (UnityEngine.Object)f.GetValue(c) == null) {
                        GameObject holder = f.FieldType.Name.EndsWith("Controller") ? go : Child(go, f.Name);
                        // A scroll view clips to the panel on its object.
                        if (typeof(UIScrollView).IsAssignableFrom(f.FieldType)) holder.AddComponent<UIPanel>();
                        // A part that needs a widget of an abstract kind (a tween of a UIRect) stands on a plain widget.
                        foreach (RequireComponent req in f.FieldType.GetCustomAttributes(typeof(RequireComponent), true))
                            if (req.m_Type0 == typeof(UIRect)) holder.AddComponent<UIWidget>();
                        Component part = holder.AddComponent(f.FieldType);
                        f.SetValue(c, part);
                        if (holder != go) OwnParts(holder, part, depth + 1);
                    }
        }

        // The blacksmith's lists and the knight's gear kinds (their icons and pictures): one a gear
        // category (Constant.Gear.ArmCategoryNumber); the help's ten topics (a title and a text each).
        static readonly System.Collections.Generic.Dictionary<string, int> PartCounts = new() {
            ["BlackSmithEquipTab.equipScrollLists"] = fortress.Constant.Gear.ArmCategoryNumber,
            ["KnightInformationPopMenu"] = fortress.Constant.Gear.ArmCategoryNumber,
            ["InGameHelp.subTitles"] = 10, ["InGameHelp.texts"] = 10,
        };

        // Where the parts that building menus share stand (their prefabs' layout, in the 640 x 960 GUI
        // space): a menu's head with its title, back button and gems; its tabs under it; a building's
        // details (the picture, the description and the next level's, the status and its two buttons);
        // the teleport menu's two coordinate fields and its submit and cancel buttons; the scout's title, place,
        // time and its two buttons; the wall's tabs, their rows and its training; the rally point's, the
        // barracks', the embassy's and the watchtower's tabs; the items' screens (the inventory, the gamble,
        // the boosts, a speed-up) and their rows; the academy's technologies and the museum's artifact kinds.
        static void Layout(Component c) {
            switch (c) {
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
                    break;
                // The barracks' tabs over the whole menu: the troops' kinds and list under the tabs, the training
                // list (a row each training) and the tip of an empty one; a troop's row: its picture, name, count and
                // description; a training's row: its count, progress, time, speed-up and cancel buttons.
                case BarrackMenu b:
                    b.troopTab.rect = b.trainTab.rect = new Rect(0, 0, 640, 960);
                    b.troopSubTab.rect = new Rect(20, 210, 600, 50);
                    b.troopList_Normal.rect = b.troopList_Prestige.rect = b.troopList_Untrainable.rect = new Rect(0, 270, 640, 560);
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
                // The training of a troop, over the barracks' tabs: its name, description and back button, its
                // tabs (train, dismiss), the count, its slider, the time and the train button.
                case TrainTroop t:
                    t.rect = new Rect(0, 0, 640, 960);
                    t.btnBack.rect = new Rect(10, 220, 90, 90);
                    t.troopName.rect = new Rect(150, 220, 460, 40);
                    t.description.rect = new Rect(150, 260, 460, 80);
                    t.tab.rect = new Rect(20, 360, 600, 50);
                    t.owned.rect = new Rect(40, 420, 300, 30);
                    t.trainCnt.rect = new Rect(40, 460, 200, 60);
                    t.slider.rect = new Rect(260, 470, 340, 40);
                    t.unitUnlock.rect = new Rect(40, 460, 560, 60);
                    t.trainTime.rect = new Rect(40, 540, 320, 40);
                    t.btnTrain.rect = new Rect(380, 540, 240, 60);
                    break;
                // The embassy's allies' tab: its list, or the line on the player's alliance and the button to it; the
                // watchtower's attacks' tab: its list and the tip of an empty one.
                case EmbassyMenu e:
                    e.troopList.rect = new Rect(0, 220, 640, 600);
                    e.allianceStatusLabel.rect = new Rect(20, 300, 600, 60);
                    e.viewAllianceBtn.rect = new Rect(190, 380, 260, 60);
                    break;
                case WatchTowerMenu w:
                    w.attackList.rect = new Rect(0, 220, 640, 600);
                    w.blankTip.rect = new Rect(20, 400, 600, 60);
                    break;
                // The rally point's tabs: the troops' and the marches' lists under the tabs, the tip of an empty
                // one, the march button at the bottom.
                case RallyPointBuilding r:
                    r.con2_troopScroll.rect = r.con3_moveScroll.rect = new Rect(20, 210, 600, 560);
                    r.blankTip.rect = new Rect(20, 400, 600, 60);
                    r.btn_2March.rect = new Rect(190, 780, 260, 60);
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
                // The inventory: its lists under the two bars, the line of an empty one, the sell button at the bottom.
                case InventoryMenu m:
                    foreach (ScrollList l in new[] { m.generalList, m.speedList, m.attackList, m.productionList, m.chestList, m.castarList,
                            m.generalShopList, m.speedShopList, m.attackShopList, m.productShopList, m.chestShopList })
                        l.rect = new Rect(0, 270, 640, 590);
                    Place((m.emptyBack, 20, 300, 600, 100), (m.empty, 40, 320, 560, 60), (m.sellBg, 0, 865, 640, 95), (m.sellButton, 420, 880, 200, 60));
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
                // The boosts' pop-up: its title and line over the list; a boost's row: its picture, what it does, the
                // time left (or its alert), the row's button to its details and its arrow.
                case BuffMenu m:
                    Place((m.title, 20, 20, 520, 60), (m.divideLine, 20, 90, 600, 4), (m.scrollList, 0, 100, 640, 840));
                    break;
                case BuffListItem i:
                    Place((i.itemIcon, 20, 15, 90, 90), (i.itemIconMask, 20, 15, 90, 90), (i.itemDescription, 125, 10, 370, 60), (i.leftTimeIcon, 125, 75, 30, 30),
                        (i.leftTime, 160, 75, 330, 30), (i.alert, 125, 75, 370, 30), (i.btnGoto, 0, 0, 640, 120), (i.labelGoto, 560, 35, 50, 50), (i.divideline, 15, 116, 610, 4));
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
                case TechnologyList or TechnologyContent:
                    ((UIObject)c).rect = new Rect(0, 210, 640, 750);
                    break;
                case TechnologyItem i:
                    Place((i.l_img, 10, 10, 100, 100), (i.l_title, 120, 10, 420, 35), (i.l_description, 120, 50, 420, 60), (i.btn_right, 550, 35, 70, 50));
                    break;
                case ArtifactCategoryItem i:
                    Place((i.lbl_icon, 10, 10, 100, 100), (i.lblTitle, 120, 10, 420, 35), (i.lblDes, 120, 50, 420, 60), (i.btnNext, 550, 35, 70, 50));
                    break;
                case StandardBuildingContent b:
                    b.rect = new Rect(0, 180, 640, 700);
                    b.content.rect = new Rect(0, 40, 640, 300);
                    b.statuscon.rect = new Rect(0, 340, 640, 110);
                    Place(b.content, "img_building", 20, 0, 170, 170);
                    Place(b.content, "l_description", 200, 0, 420, 110);
                    Place(b.content, "l_title2", 200, 120, 420, 30);
                    Place(b.content, "l_content2", 200, 150, 420, 110);
                    Place(b.statuscon, "l_status", 20, 0, 400, 30);
                    Place(b.statuscon, "l_time", 20, 30, 500, 30);
                    Place(b.statuscon, "btn_ac1", 40, 60, 260, 50);
                    Place(b.statuscon, "btn_ac2", 352, 60, 260, 50);
                    break;
            }
        }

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
