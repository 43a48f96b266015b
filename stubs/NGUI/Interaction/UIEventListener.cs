// Stand-in for the widget UI plug-in: UIEventListener, a component that hands an object's UI events to delegates.
using UnityEngine;

public class UIEventListener : MonoBehaviour {
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);

    public VoidDelegate onClick;
    public BoolDelegate onPress, onSelect;
    public VectorDelegate onDrag;

    void OnClick() => onClick?.Invoke(gameObject);
    void OnPress(bool isPressed) => onPress?.Invoke(gameObject, isPressed);
    void OnSelect(bool selected) => onSelect?.Invoke(gameObject, selected);
    void OnDrag(Vector2 delta) => onDrag?.Invoke(gameObject, delta);

    // The object's listener, added if it has none.
    public static UIEventListener Get(GameObject go) {
        var listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}
