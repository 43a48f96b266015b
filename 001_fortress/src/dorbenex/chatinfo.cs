/*
 * Defines a chat message as a protobuf-net contract identified by opcode 8005. Fields 1–4 are
 * required, and 5–6 are optional with a default of 0. Field 7 is a repeated list of key/value
 * entries. Serialize and Deserialize round-trip an instance through a byte array using an
 * in-memory stream. Unknown fields met while reading are kept in the extension object.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using ProtoBuf;

namespace dorbenex
{
	[System.Serializable]
	[ProtoContract(Name = "chatinfo")]
	public class chatinfo : IPacket, IExtensible
	{
		private int _realmid;
		private int _senderid;
		private string _sendernick;
		private string _msg;
		private int _channelid;
		private int _receiverid;
		/// <summary>
		/// The list is readonly and has no setter, so callers add entries to it and protobuf-net
		/// fills the existing list when reading.
		/// </summary>
		private readonly List<sigpara> _extattr = new List<sigpara>();
		private IExtension extensionObject;

		public chatinfo() {}

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			// Creates the extension storage only when createIfMissing is true and none exists yet.
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		public int Opcode { get { return 8005; } }

		[ProtoMember(1, IsRequired = true, Name = "realmid", DataFormat = DataFormat.TwosComplement)]
		public int realmid { get { return _realmid; } set { _realmid = value; } }

		[ProtoMember(2, IsRequired = true, Name = "senderid", DataFormat = DataFormat.TwosComplement)]
		public int senderid { get { return _senderid; } set { _senderid = value; } }

		[ProtoMember(3, IsRequired = true, Name = "sendernick", DataFormat = DataFormat.Default)]
		public string sendernick { get { return _sendernick; } set { _sendernick = value; } }

		[ProtoMember(4, IsRequired = true, Name = "msg", DataFormat = DataFormat.Default)]
		public string msg { get { return _msg; } set { _msg = value; } }

		[ProtoMember(5, IsRequired = false, Name = "channelid", DataFormat = DataFormat.TwosComplement)]
		[DefaultValue(0)]
		public int channelid { get { return _channelid; } set { _channelid = value; } }

		[ProtoMember(6, IsRequired = false, Name = "receiverid", DataFormat = DataFormat.TwosComplement)]
		[DefaultValue(0)]
		public int receiverid { get { return _receiverid; } set { _receiverid = value; } }

		/// <summary>
		/// An empty list writes nothing for this field.
		/// </summary>
		[ProtoMember(7, Name = "extattr", DataFormat = DataFormat.Default)]
		public List<sigpara> extattr { get { return _extattr; } }

		public byte[] Serialize()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				Serializer.Serialize<chatinfo>(stream, this);
				// ToArray copies the written bytes out before the stream is disposed.
				return stream.ToArray();
			}
		}

		public static chatinfo Deserialize(byte[] serializationBytes)
		{
			// A null array makes the MemoryStream constructor throw ArgumentNullException before
			// any parsing.
			using (MemoryStream stream = new MemoryStream(serializationBytes))
			{
				return Serializer.Deserialize<chatinfo>(stream);
			}
		}
	}
}
