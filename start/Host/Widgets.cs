// What the widget UI shows, for the host: the visible labels, buttons and inputs of the scene, and a
// click or typed text on one of them (NGUIHost), found by its text or its object's name.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace GameHost {
    public static class Widgets {
        static bool Shown(Behaviour b) => b != null && b.enabled && b.gameObject.activeInHierarchy && !(b is UIWidget w && w.alpha <= 0f);

        // An object a player taps: one with a button (of any look), a toggle or an event listener, or with a
        // collider and a class that takes its clicks (OnClick: a memory game's card).
        static bool Tappable(GameObject go) =>
            go.GetComponent<UIButtonColor>() != null || go.GetComponent<UIToggle>() != null || go.GetComponent<UIEventListener>() != null
            || go.GetComponent<Collider>() != null && go.GetComponents<MonoBehaviour>().Any(b => b.GetType().GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null);

        // The text a tappable object shows: its own label or the first label below it.
        static string TextOf(GameObject go) {
            var label = go.GetComponent<UILabel>() ?? go.GetComponentInChildren<UILabel>();
            return label != null && Shown(label) ? label.text : "";
        }

        public static IEnumerable<string> Visible() {
            var objects = EngineHost.Objects.Where(g => g.activeInHierarchy).ToList();
            var tappable = objects.Where(Tappable).ToList();
            var labelsOfButtons = new HashSet<UILabel>(tappable.Select(g => g.GetComponent<UILabel>() ?? g.GetComponentInChildren<UILabel>()).Where(l => l != null));
            foreach (var g in objects) {
                foreach (var c in g.GetComponents<Component>()) {
                    if (c is UILabel l && Shown(l) && !labelsOfButtons.Contains(l) && !string.IsNullOrEmpty(l.text))
                        yield return "UILabel \"" + l.text.Replace("\n", "\\n") + "\" <" + g.name + ">";
                    else if (c is UIInput i && i.enabled)
                        yield return "UIInput \"" + i.value + "\"" + (UICamera.selectedObject == g ? " (focused)" : "") + " <" + g.name + ">";
                }
                if (Tappable(g)) yield return "UIButton \"" + TextOf(g).Replace("\n", "\\n") + "\" <" + g.name + ">";
            }
        }

        // Clicks the visible tappable object whose text (or, else, object name) is the text.
        public static bool Click(string text) {
            var tappable = EngineHost.Objects.Where(g => g.activeInHierarchy && Tappable(g)).ToList();
            var go = tappable.LastOrDefault(g => TextOf(g) == text) ?? tappable.LastOrDefault(g => g.name == text);
            // The plug-in sends the click to the collider's object: a part with none (a merge plan's select button) sends it to the one above.
            if (go != null && go.GetComponent<Collider>() == null && go.GetComponentInParent<Collider>() is Collider hit) go = hit.gameObject;
            return go != null && NGUIHost.Click(go);
        }

        // Types into the focused input; false when no input has the focus.
        public static bool Type(string text) {
            var go = UICamera.selectedObject;
            return go != null && go.GetComponent<UIInput>() != null && NGUIHost.Type(go, text);
        }
    }
}
