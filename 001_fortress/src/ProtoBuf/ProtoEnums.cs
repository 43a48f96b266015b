namespace ProtoBuf
{
	/// <summary>
	/// Indicates the encoding used to represent an object on the wire.
	/// </summary>
	public enum DataFormat
	{
		/// <summary>
		/// Default encoding
		/// </summary>
		Default = 0,
		/// <summary>
		/// Zig-zag variant encoding (more efficient for -ve numbers)
		/// </summary>
		ZigZag = 1,
		/// <summary>
		/// Fixed-length encoding; more efficient for fairly uniformly distributed numbers
		/// </summary>
		FixedSize = 3,
		/// <summary>
		/// Group encoding (only used in proto2); has start/end tokens rather than a length
		/// </summary>
		Group = 4,

		/// <summary>
		/// Standard two's-complement signed number encoding
		/// </summary>
		TwosComplement = 2
	}

	/// <summary>
	/// Describes the wire-format for a given field
	/// </summary>
	public enum WireType
	{
		/// <summary>
		/// Not a valid token
		/// </summary>
		None = -1,
		/// <summary>
		/// Base-128 variable-length encoding
		/// </summary>
		Variant = 0,
		/// <summary>
		/// Fixed-length 64-bit encoding
		/// </summary>
		Fixed64 = 1,
		/// <summary>
		/// Length-prefixed string/byte encoding
		/// </summary>
		String = 2,
		/// <summary>
		/// Obsolete; proto1 group encoding
		/// </summary>
		StartGroup = 3,
		/// <summary>
		/// Obsolete; proto1 group encoding
		/// </summary>
		EndGroup = 4,
		/// <summary>
		/// Fixed-length 32-bit encoding
		/// </summary>
		Fixed32 = 5,

		/// <summary>
		/// Alias for Variant; treats the value as signed
		/// </summary>
		SignedVariant = 8
	}

	/// <summary>
	/// Abstracts a well-known set of base-type variants supported by protobuf, to simplify consumption
	/// </summary>
	internal enum ProtoTypeCode
	{
		/// <summary>
		/// Values are fixed numeric codes, not sequential; the gaps at 2 and 17 are intentional, so
		/// never renumber or fill them when adding a member.
		/// </summary>
		Empty = 0,
		Unknown = 1,
		Boolean = 3,
		Char = 4,
		SByte = 5,
		Byte = 6,
		Int16 = 7,
		UInt16 = 8,
		Int32 = 9,
		UInt32 = 10,
		Int64 = 11,
		UInt64 = 12,
		Single = 13,
		Double = 14,
		Decimal = 15,
		DateTime = 16,
		String = 18,

		/// <summary>
		/// Types with no System.TypeCode equivalent start at 100 so they can never collide with the
		/// codes above.
		/// </summary>
		TimeSpan = 100,
		ByteArray = 101,
		Guid = 102,
		Uri = 103,
		Type = 104
	}

	/// <summary>
	/// Unit in which a TimeSpan or DateTime value is scaled on the wire; values are stored as
	/// written, so existing members must keep their numbers.
	/// </summary>
	internal enum TimeSpanScale
	{
		Days = 0,
		Hours = 1,
		Minutes = 2,
		Seconds = 3,
		Milliseconds = 4,
		Ticks = 5,

		/// <summary>
		/// Sits apart from the unit values at 15 and is a marker, not a unit of time.
		/// </summary>
		MinMax = 15
	}

	/// <summary>
	/// The available forms of serialized-objects within protocol-buffers
	/// </summary>
	public enum PrefixStyle
	{
		/// <summary>
		/// No length-prefix is used
		/// </summary>
		None,
		/// <summary>
		/// Length-prefix uses message markers, with base-128 encoding
		/// </summary>
		Base128,
		/// <summary>
		/// Length-prefix uses standard int32 mapping (little-endian)
		/// </summary>
		Fixed32,
		/// <summary>
		/// Length-prefix uses standard int32 mapping (big-endian)
		/// </summary>
		Fixed32BigEndian
	}
}
