/*
 * Classifies an exception message by case-sensitive substring: InvalidCastException is checked
 * before SyntaxError, and anything else is UnKnown.
 */
using fortress;
using System.Linq;

namespace fortress
{
	public static class ExceptionIdentify
	{
		public static int ExceptionCount = 0;

		public static ExceptionType Parse(string message)
		{
			if (message.Contains("InvalidCastException"))
			{
				return ExceptionType.InvalidCast;
			}
			if (message.Contains("SyntaxError"))
			{
				return ExceptionType.JsonParse;
			}
			return ExceptionType.UnKnown;
		}
	}
}
