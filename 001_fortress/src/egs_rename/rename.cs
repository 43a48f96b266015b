/*
 * Defines a rename packet with opcode 8003 as a protobuf-net contract. All three fields (player
 * id, nick and realm id) are required. Any unknown fields are kept in the extension object.
 */
using ProtoBuf;

namespace egs_rename
{
	[System.Serializable]
	[ProtoContract(Name = "rename")]
	public class rename : IPacket, IExtensible
	{
		private int _playerid;
		private string _nick;
		private int _realmid;
		private IExtension extensionObject;

		public rename() {}

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		public int Opcode { get { return 8003; } }

		[ProtoMember(1, IsRequired = true, Name = "playerid", DataFormat = DataFormat.TwosComplement)]
		public int playerid { get { return _playerid; } set { _playerid = value; } }

		[ProtoMember(2, IsRequired = true, Name = "nick", DataFormat = DataFormat.Default)]
		public string nick { get { return _nick; } set { _nick = value; } }

		[ProtoMember(3, IsRequired = true, Name = "realmid", DataFormat = DataFormat.TwosComplement)]
		public int realmid { get { return _realmid; } set { _realmid = value; } }
	}
}
