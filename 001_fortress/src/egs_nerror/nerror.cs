/*
 * Defines an error notice packet with opcode 8004. Only code is required. Each of the three
 * optional integers is backed by a nullable field, so "absent" differs from "zero". Each getter
 * returns 0 when absent. The matching Specified property, ShouldSerialize method and Reset method,
 * found by naming convention, decide whether the field is written.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using ProtoBuf;

namespace egs_nerror
{
	[System.Serializable]
	[ProtoContract(Name = "nerror")]
	public class nerror : IPacket, IExtensible
	{
		private int _code;
		private int? _popup;
		private int? _restart;
		private int? _chatmsg;
		private IExtension extensionObject;

		public nerror() {}

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		public int Opcode { get { return 8004; } }

		[ProtoMember(1, IsRequired = true, Name = "code", DataFormat = DataFormat.TwosComplement)]
		public int code { get { return _code; } set { _code = value; } }

		[ProtoMember(2, IsRequired = false, Name = "popup", DataFormat = DataFormat.TwosComplement)]
		public int popup
		{
			get { return _popup ?? 0; }
			set { _popup = value; }
		}

		/// <summary>
		/// Kept out of property grids and XML output; it only reports and toggles presence.
		/// </summary>
		[Browsable(false)]
		[XmlIgnore]
		public bool popupSpecified
		{
			get { return _popup.HasValue; }
			set
			{
				// Acts only when the requested presence differs from the current one. Setting true
				// on an absent field stores 0, because popup then reads 0. Setting false clears it
				// to null, and setting true when already present keeps the value.
				if (value == !_popup.HasValue)
					_popup = value ? (int?)popup : null;
			}
		}

		private bool ShouldSerializepopup() { return popupSpecified; }
		private void Resetpopup() { popupSpecified = false; }

		[ProtoMember(3, IsRequired = false, Name = "restart", DataFormat = DataFormat.TwosComplement)]
		public int restart
		{
			get { return _restart ?? 0; }
			set { _restart = value; }
		}

		[Browsable(false)]
		[XmlIgnore]
		public bool restartSpecified
		{
			get { return _restart.HasValue; }
			set
			{
				// Same presence toggle as popup: true stores the current value (0 if absent), and
				// false clears it.
				if (value == !_restart.HasValue)
					_restart = value ? (int?)restart : null;
			}
		}

		private bool ShouldSerializerestart() { return restartSpecified; }
		private void Resetrestart() { restartSpecified = false; }

		[ProtoMember(4, IsRequired = false, Name = "chatmsg", DataFormat = DataFormat.TwosComplement)]
		public int chatmsg
		{
			get { return _chatmsg ?? 0; }
			set { _chatmsg = value; }
		}

		[Browsable(false)]
		[XmlIgnore]
		public bool chatmsgSpecified
		{
			get { return _chatmsg.HasValue; }
			set
			{
				// Same presence toggle as popup, applied to chatmsg.
				if (value == !_chatmsg.HasValue)
					_chatmsg = value ? (int?)chatmsg : null;
			}
		}

		private bool ShouldSerializechatmsg() { return chatmsgSpecified; }
		private void Resetchatmsg() { chatmsgSpecified = false; }
	}
}
