/// <summary>
/// A click handler of a UIObject, given the object's clickParam.
/// </summary>
public delegate void UIObjectClickCallback(object clickParam);
