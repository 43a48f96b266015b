using UnityEngine;

namespace fortress.Cheat
{
	/// <summary>
	/// Commands are registered by key in ChatCheatHandler and receive the text after that key.
	/// </summary>
	public interface IChatCheatCommand
	{
		/// <summary>
		/// 作弊命令
		/// </summary>
		/// <param name="arguments"></param>
		/// <returns>若为空则作弊失败，反之则会显示返回的字符串</returns>
		string Excute(string arguments);
	}
}
