// The engine's part for prefabs, done by the host: no prefab files ship, so what a menu's prefab holds
// is built in code when the game loads it (EngineHost.PrefabBuilder). The object holds the menu class,
// and each empty GUI part the menu names (a public or [SerializeField] field of a UIObject type) gets a
// component of that type on the same object, as the prefab holds its labels and buttons. A widget-UI
// prefab (Prefabs/NGUI/) holds its pane's class with each widget part on a child object (Parts).
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using fortress.Views.Common;
using Assets.Script.fortress.Views.ChooseRace;
using UnityEngine;

namespace GameHost {
    public static class Prefabs {
        static readonly Assembly game = typeof(UIObject).Assembly;

        // Makes Resources.Load build menu prefabs.
        public static void Install() => EngineHost.PrefabBuilder = Build;

        // "Prefabs/menu/Embassy/EmbassyMenu": a prefab-like object (outside the scene, copied by
        // Instantiate) holding the class that MenuMgr's prefabs table names for "menu/Embassy/EmbassyMenu",
        // or else the class named as the path's last segment; null (a blank placeholder) when there is none.
        public static GameObject Build(string path) {
            string key = path.StartsWith("Prefabs/") ? path.Substring("Prefabs/".Length) : path;
            string name = key.Substring(key.LastIndexOf('/') + 1);
            if (key.StartsWith("NGUI/")) return BuildPane(name);
            Type type = ComponentType(TableName(key)) ?? ComponentType(name);
            if (type == null) return null;
            GameObject go = EngineHost.CreatePrefab(name);
            Component menu = go.AddComponent(type);
            Wire(go, menu, 0);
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
                        : ft == typeof(Transform) ? Child(go, f.Name).transform
                        : ft.Assembly == ngui && typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract ? Child(go, f.Name).AddComponent(ft)
                        : typeof(Component).IsAssignableFrom(ft) ? Above(go, ft) : null;
                    if (part != null) f.SetValue(c, part);
                }
        }

        static readonly Assembly ngui = typeof(UIWidget).Assembly;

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

        static Type ComponentType(string name) {
            Type t = string.IsNullOrEmpty(name) ? null : game.GetType(name);
            return t != null && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract ? t : null;
        }

        // Each empty GUI part gets its component, and that component's own parts theirs (a few levels deep).
        internal static void Wire(GameObject go, Component c, int depth) {
            if (depth > 3) return;
            for (Type t = c.GetType(); t != null && t.Assembly == game; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!typeof(UIObject).IsAssignableFrom(f.FieldType) || f.FieldType.IsAbstract || (UnityEngine.Object)f.GetValue(c) != null) continue;
                    Component part = go.AddComponent(f.FieldType);
                    f.SetValue(c, part);
                    Wire(go, part, depth + 1);
                }
        }
    }
}
