/// <summary>
/// A stack of sub-screens that a menu's back button can unwind: the stack size (the root counts as
/// one) and a pop of the top screen.
/// </summary>
public interface INavigatorController
{
	int GetStackSize();
	void pop();
}
