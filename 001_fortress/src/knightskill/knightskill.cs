/*
 * Declares this namespace's own key/value pair type and a message with the same field numbers,
 * names and formats as chatinfo. Fields 1–4 are required, 5–6 are optional with a default of 0,
 * and field 7 is a repeated list of pairs. Unlike chatinfo, it has no opcode, does not implement
 * IPacket and defines no byte-array helpers, so callers encode it through Serializer. Its extattr
 * list holds the sigpara declared here, not one from another namespace.
 */
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;

namespace knightskill
{
	[System.Serializable]
	[ProtoContract(Name = "sigpara")]
	public class sigpara : IExtensible
	{
		/// <summary>
		/// Both members are required, so a pair with either left null fails the required-field
		/// rule.
		/// </summary>
		private string _key;
		private string _val;
		private IExtension extensionObject;

		public sigpara() {}

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		[ProtoMember(1, IsRequired = true, Name = "key", DataFormat = DataFormat.Default)]
		public string key { get { return _key; } set { _key = value; } }

		[ProtoMember(2, IsRequired = true, Name = "val", DataFormat = DataFormat.Default)]
		public string val { get { return _val; } set { _val = value; } }
	}

	[System.Serializable]
	[ProtoContract(Name = "knightskill")]
	public class knightskill : IExtensible
	{
		private int _realmid;
		private int _senderid;
		private string _sendernick;
		private string _msg;
		private int _channelid;
		private int _receiverid;
		/// <summary>
		/// The list is readonly and has no setter; callers add to it and deserialization fills it
		/// in place.
		/// </summary>
		private readonly List<sigpara> _extattr = new List<sigpara>();
		private IExtension extensionObject;

		public knightskill() {}

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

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

		[ProtoMember(7, Name = "extattr", DataFormat = DataFormat.Default)]
		public List<sigpara> extattr { get { return _extattr; } }
	}
}
