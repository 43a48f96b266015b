/// <summary>
/// The filter of an InputText: given the text before and after a change, gives the text to keep.
/// </summary>
public delegate string InputTextFilterInputHandler(string oldStr, string newStr);
