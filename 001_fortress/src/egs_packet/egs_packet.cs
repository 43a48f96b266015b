/*
 * Defines two protobuf-net contracts with byte-array helpers. The signup packet has opcode 8001
 * and requires only playerid; its other fields are optional. The error message has no opcode and
 * does not implement IPacket. In both classes, the string defaults in the field initializers match
 * the DefaultValue attributes. That match lets protobuf-net treat an unset string and an empty one
 * alike.
 */
using System.ComponentModel;
using System.IO;
using ProtoBuf;

namespace egs_packet
{
	[System.Serializable]
	[ProtoContract(Name = "signup")]
	public class signup : IPacket, IExtensible
	{
		private int _playerid;
		/// <summary>
		/// Starts as empty to agree with DefaultValue(""), so an untouched nick counts as the
		/// default.
		/// </summary>
		private string _nick = string.Empty;
		private int _realmid;
		private int _anllianceid;
		/// <summary>
		/// Has no initializer or DefaultValue, so it stays null until assigned.
		/// </summary>
		private string _cver;
		private IExtension extensionObject;

		public signup() {}

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		public int Opcode { get { return 8001; } }

		[ProtoMember(1, IsRequired = true, Name = "playerid", DataFormat = DataFormat.TwosComplement)]
		public int playerid { get { return _playerid; } set { _playerid = value; } }

		[ProtoMember(2, IsRequired = false, Name = "nick", DataFormat = DataFormat.Default)]
		[DefaultValue("")]
		public string nick { get { return _nick; } set { _nick = value; } }

		[ProtoMember(3, IsRequired = false, Name = "realmid", DataFormat = DataFormat.TwosComplement)]
		[DefaultValue(0)]
		public int realmid { get { return _realmid; } set { _realmid = value; } }

		[ProtoMember(4, IsRequired = false, Name = "anllianceid", DataFormat = DataFormat.TwosComplement)]
		[DefaultValue(0)]
		public int anllianceid { get { return _anllianceid; } set { _anllianceid = value; } }

		[ProtoMember(5, IsRequired = false, Name = "cver", DataFormat = DataFormat.Default)]
		public string cver { get { return _cver; } set { _cver = value; } }

		public byte[] Serialize()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				Serializer.Serialize<signup>(stream, this);
				// ToArray copies the written bytes before the stream is disposed.
				return stream.ToArray();
			}
		}

		public static signup Deserialize(byte[] serializationBytes)
		{
			using (MemoryStream stream = new MemoryStream(serializationBytes))
			{
				// Missing optional fields come back as their initializer values, "" for nick and 0
				// for the integers.
				return Serializer.Deserialize<signup>(stream);
			}
		}
	}

	[System.Serializable]
	[ProtoContract(Name = "error")]
	public class error : IExtensible
	{
		private int _code;
		/// <summary>
		/// tag and detail start as empty strings and stay that way when a message omits them.
		/// </summary>
		private string _tag = string.Empty;
		private string _detail = string.Empty;
		private IExtension extensionObject;

		public error() {}

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		[ProtoMember(1, IsRequired = true, Name = "code", DataFormat = DataFormat.TwosComplement)]
		public int code { get { return _code; } set { _code = value; } }

		[ProtoMember(2, IsRequired = false, Name = "tag", DataFormat = DataFormat.Default)]
		[DefaultValue("")]
		public string tag { get { return _tag; } set { _tag = value; } }

		[ProtoMember(3, IsRequired = false, Name = "detail", DataFormat = DataFormat.Default)]
		[DefaultValue("")]
		public string detail { get { return _detail; } set { _detail = value; } }

		public byte[] Serialize()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				// Only code is required here, so an error with just a code set still encodes.
				Serializer.Serialize<error>(stream, this);
				return stream.ToArray();
			}
		}

		public static error Deserialize(byte[] serializationBytes)
		{
			using (MemoryStream stream = new MemoryStream(serializationBytes))
			{
				// A null input array throws from the MemoryStream constructor before any parsing.
				return Serializer.Deserialize<error>(stream);
			}
		}
	}
}
