/// <summary>
/// An object that fills itself from a server answer; IsParseValid tells whether the answer held
/// what it needs.
/// </summary>
public interface IParser
{
	void Parse(HashObject data);

	bool IsParseValid();
}
