/// <summary>
/// Told the text of an InputText when its input is finished; gives the text to keep.
/// </summary>
public delegate string InputTextInputDoneHandler(string input);
