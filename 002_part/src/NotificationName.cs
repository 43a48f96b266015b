/// <summary>
/// The names of the notifications that MenuMgr.sendNotification hands to the menus'
/// handleNotification; each is the string its senders pass.
/// </summary>
public class NotificationName
{
	// Sent when a march has been sent off (MarchMenu, March).
	public const string onMarchOK = "onMarchOK";
}
