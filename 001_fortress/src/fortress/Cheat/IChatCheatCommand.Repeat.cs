/*
 * Runs a chat command on its argument text and returns a text result.
 */
namespace fortress.Cheat
{
    public interface IChatCheatCommand
    {
		string Excute(string arguments);
    }
}
