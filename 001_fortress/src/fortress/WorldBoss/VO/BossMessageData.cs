/*
 * One boss chat line: its BossMessageType as an int, and its text.
 */
namespace fortress.WorldBoss.VO
{
	public class BossMessageData
	{
		public int msgType;
		public string msgContent;
	}
}
