/// <summary>
/// Selection state of an arm in the selection list, as the int an Arm keeps in its SelectState:
/// 1 unselected (normal), 2 selected. 0 (locked) is never named by the code that uses this.
/// </summary>
public enum SelectState
{
	S_UNSELECTED = 1,
	S_SELECTED = 2
}
