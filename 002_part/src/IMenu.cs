using System.Collections;

/// <summary>
/// A screen on the menu stack of MenuMgr: drawn and updated each frame, told of data changes and
/// notifications, and known by its name.
/// </summary>
public interface IMenu
{
	int Draw();

	void Update();

	void UpdateData();

	string GetMenuName();

	object SendMenuMessage(string method, object param);

	void handleNotification(Hashtable note);
}
