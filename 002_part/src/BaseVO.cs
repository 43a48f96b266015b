using System;

/// <summary>
/// Base of the value objects read from a server table: mergeDataFrom keeps the table, and
/// getInt/getLong/getString read its fields by dotted key path.
/// </summary>
[Serializable]
public class BaseVO : FTEBaseVO
{
	/// <summary>
	/// Story nodes also take their node type and parameters; the base merges the table alone.
	/// </summary>
	public virtual void mergeDataFrom(object src, StoryNodeType type, object param)
	{
		mergeDataFrom(src);
	}
}
