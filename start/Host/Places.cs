// The engine's part for the sizes a prefab gives its GUI parts, done by the host: one plain rule for
// every part that is still 0 x 0 once the prefab is built (the Layout() cases place some parts by name).
// In each parent, taken from the top: the close button at its top right; a list, scroll view or other
// container fills the parent's free area under its head and tabs; a row (a list's row template) is a
// row's height across the parent; every other part takes the next free cell of a grid of three columns
// at the bottom of the free area, in the order of the class's fields (the base class's first). Then
// the parts' own parts, in their parents' sizes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace GameHost {
    public static partial class Prefabs {
        const float Cell = 60f, Row = 120f, Gap = 4f;

        // Places the zero-sized parts of a prefab's root (a menu, a row, a container) and below it.
        public static void Place(Component root) {
            if (root is UIObject o && o.rect.width == 0 && o.rect.height == 0) {
                if (o is ListItem) o.rect = new Rect(0, 0, 640, Row);
                else if (IsContainer(o)) o.rect = new Rect(0, 0, 640, 960);
            }
            Place(root, new HashSet<Component>());
        }

        static void Place(Component c, HashSet<Component> seen) {
            if (!seen.Add(c)) return;
            Rect area = c is UIObject u && u.rect.width > 0 ? new Rect(0, 0, u.rect.width, u.rect.height) : new Rect(0, 0, 640, 960);
            List<UIObject> parts = PartsOf(c);
            float top = parts.OfType<MenuHead>().Any() || c.GetType().GetField("clone_menuHead") != null ? 146f + Gap : 0f;
            // Tabs stack under the head, one under another (every ToolBar's own place is the first one's; one that a
            // Layout case put elsewhere, in a box of its own, stays).
            float tabs = -1, first = -1;
            foreach (ToolBar bar in parts.OfType<ToolBar>().Where(b => b.rect.height > 0).Distinct()) {
                if (first < 0) first = bar.rect.y;
                else if (bar.rect.y == first && bar.rect.y <= tabs) bar.rect.y = tabs + Gap;
                tabs = bar.rect.yMax;
            }
            foreach (UIObject p in parts.Where(p => p.rect.height > 0 && (p is MenuHead || p is ToolBar) && p.rect.y < area.height / 3))
                top = Mathf.Max(top, p.rect.yMax + Gap);
            var empty = parts.Where(p => p.rect.width == 0 && p.rect.height == 0).Distinct().ToList();
            if (c is Menu menu && empty.Remove(menu.btnClose)) menu.btnClose.rect = new Rect(area.width - 90, 0, 90, 80);
            var leaves = empty.Where(p => !(p is ListItem) && !IsContainer(p)).ToList();
            int columns = area.width >= 300 ? 3 : 1, rows = (leaves.Count + columns - 1) / columns;
            float cellHeight = rows == 0 ? 0 : Mathf.Min(Cell, (area.height - top) / rows), gridTop = area.height - rows * cellHeight;
            for (int i = 0; i < leaves.Count; i++)
                leaves[i].rect = new Rect(i % columns * area.width / columns, gridTop + i / columns * cellHeight, area.width / columns, cellHeight);
            foreach (UIObject p in empty.Except(leaves))
                p.rect = p is ListItem ? new Rect(0, top, area.width, Row) : new Rect(0, top, area.width, Mathf.Max(Row, gridTop - top - Gap));
            foreach (UIObject p in parts) Place(p, seen);
        }

        // A part that holds parts of its own (not a row): a list, a scroll view, a composed box, a tab's content, a sub-menu.
        static bool IsContainer(UIObject p) =>
            p is ScrollList || p is ScrollView || p is UIList || p is ComposedUIObj || p is TabContentUIObject || p is Menu
            || !(p is ListItem) && !(p is ToolBar) && PartsOf(p).Any();

        // The GUI parts a component names: its UIObject fields and the parts of its arrays, the base class's first.
        static List<UIObject> PartsOf(Component c) {
            var types = new List<Type>();
            for (Type t = c.GetType(); t != null && t.Assembly == game; t = t.BaseType) types.Insert(0, t);
            var parts = new List<UIObject>();
            foreach (Type t in types)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (typeof(UIObject).IsAssignableFrom(f.FieldType) && f.GetValue(c) is UIObject part && part != c) parts.Add(part);
                    else if (f.FieldType.IsArray && typeof(UIObject).IsAssignableFrom(f.FieldType.GetElementType()) && f.GetValue(c) is Array a)
                        parts.AddRange(a.OfType<UIObject>().Where(x => x != null && x != c));
                }
            if (c is ComposedUIObj box && box.component != null) parts.AddRange(box.component.Where(x => x != null && x != c && !parts.Contains(x)));
            return parts;
        }
    }
}
