// What the widget UI shows, for the host: the visible labels, buttons and inputs of the scene, and a
// click or typed text on one of them (NGUIHost), found by its text or its object's name.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameHost {
    public static class Widgets {
        static bool Shown(Behaviour b) => b != null && b.enabled && b.gameObject.activeInHierarchy && !(b is UIWidget w && w.alpha <= 0f);

        // An object a player taps: one with a button (the game's picture button too), a toggle or an event listener.
        static bool Tappable(GameObject go) =>
            go.GetComponent<UIButton>() != null || go.GetComponent<fortress.Views.Common.NGUITextureButton>() != null
            || go.GetComponent<UIToggle>() != null || go.GetComponent<UIEventListener>() != null;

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
            return go != null && NGUIHost.Click(go);
        }

        // Types into the focused input; false when no input has the focus.
        public static bool Type(string text) {
            var go = UICamera.selectedObject;
            return go != null && go.GetComponent<UIInput>() != null && NGUIHost.Type(go, text);
        }
    }
}
