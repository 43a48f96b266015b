/*
 * Defines protobuf-net contracts for an event response packet with opcode 8006. The packet carries
 * four required integers and a repeated list of key/value pairs. Both classes keep unknown fields
 * in an extension object. Unlike chatinfo, no byte-array helpers are defined here, so any encoding
 * goes through protobuf-net's Serializer directly.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace egs_event_resp
{
	[System.Serializable]
	[ProtoContract(Name = "sigpara")]
	public class sigpara : IExtensible
	{
		/// <summary>
		/// Both key and val are required, so each pair must have both set before it is written.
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
	[ProtoContract(Name = "eventresp")]
	public class eventresp : IPacket, IExtensible
	{
		private int _servierid;
		private int _playerid;
		private int _eventype;
		private int _eventid;
		/// <summary>
		/// The list is readonly and exposed without a setter; protobuf-net appends parsed entries
		/// to it.
		/// </summary>
		private readonly List<sigpara> _extdatas = new List<sigpara>();
		private IExtension extensionObject;

		public eventresp() {}

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		public int Opcode { get { return 8006; } }

		[ProtoMember(1, IsRequired = true, Name = "servierid", DataFormat = DataFormat.TwosComplement)]
		public int servierid { get { return _servierid; } set { _servierid = value; } }

		[ProtoMember(2, IsRequired = true, Name = "playerid", DataFormat = DataFormat.TwosComplement)]
		public int playerid { get { return _playerid; } set { _playerid = value; } }

		[ProtoMember(3, IsRequired = true, Name = "eventype", DataFormat = DataFormat.TwosComplement)]
		public int eventype { get { return _eventype; } set { _eventype = value; } }

		[ProtoMember(4, IsRequired = true, Name = "eventid", DataFormat = DataFormat.TwosComplement)]
		public int eventid { get { return _eventid; } set { _eventid = value; } }

		[ProtoMember(5, Name = "extdatas", DataFormat = DataFormat.Default)]
		public List<sigpara> extdatas { get { return _extdatas; } }
	}
}
