/// <summary>
/// The array helpers of _Global under the script file's name, called as
/// ArrayUtils._Global.IsValueInArray(...).
/// </summary>
public class ArrayUtils
{
	public class _Global : global::_Global
	{
	}
}
