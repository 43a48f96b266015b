/*
 * Defines protobuf-net message contracts for network packets, spread over several namespaces.
 * Classes that implement IPacket report a fixed opcode through a read-only Opcode property that
 * carries no ProtoMember attribute, so the opcode never appears in their encoded bytes. PBPacket
 * and common_package pair an int opcode with an opaque byte array, and each decodes the other's
 * bytes. Several classes have a Serialize method that returns exactly the bytes written and a
 * static Deserialize that reads a whole array back into a new instance. Every class implements
 * IExtensible, so fields whose tags it does not declare are kept and written back out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using ProtoBuf;


/// <summary>
/// Empty message: with no ProtoMember fields it encodes to zero bytes unless unknown fields were
/// kept in its extension object. Its bytes therefore say nothing about it; only the constant its
/// Opcode returns sets it apart.
/// </summary>
[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"PBHeartBeat")]
public class PBHeartBeat : IPacket, global::ProtoBuf.IExtensible
{
  /// <summary>
  /// Holds fields read from the wire whose tags match no ProtoMember. protobuf-net fills it while
  /// reading and writes it back when serializing, so a round trip keeps them. It stays null until
  /// first needed.
  /// </summary>
  private global::ProtoBuf.IExtension extensionObject;

  public PBHeartBeat() {}

  /// <summary>
  /// protobuf-net calls this. Extensible.GetExtensionObject creates the store through the ref only
  /// when createIfMissing is true, so reading a message with no unknown fields allocates nothing.
  /// </summary>
  global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
  { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    /// <summary>
    /// Not a ProtoMember, so this value is never written; both sides must agree on it apart from
    /// the message bytes.
    /// </summary>
    public int Opcode{get{return 8002;}}
    
}

/// <summary>
/// Envelope of an opcode and opaque bytes, with tags and types that match taldaria.common_package.
/// Unlike the IPacket classes, Opcode here is a real field that the caller sets.
/// </summary>
[global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"PBPacket")]
public class PBPacket : global::ProtoBuf.IExtensible
{
  private global::ProtoBuf.IExtension extensionObject;

  public PBPacket() {}

  global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
  { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }


  private int _Opcode;
  /// <summary>
  /// Required with TwosComplement, so it is written as a plain varint even when zero. For example,
  /// 300 is written as key byte 08 followed by AC 02. A negative value always takes ten bytes
  /// because it is not zigzag encoded.
  /// </summary>
  [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Opcode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]

  public int Opcode {
    get {return _Opcode;}
    set {_Opcode = value;}
  }

  private byte[] _Data;
  /// <summary>
  /// Written length-delimited under key byte 12; for example, {1,2,3} becomes 12 03 01 02 03. The
  /// contents are never parsed here, so anything nested inside must be decoded separately.
  /// </summary>
  [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"Data", DataFormat = global::ProtoBuf.DataFormat.Default)]

  public byte[] Data {
    get {return _Data;}
    set {_Data = value;}
  }

  private int _source;
  /// <summary>
  /// Optional with default 0: a zero is left out on write, and a missing tag leaves 0 on read. Zero
  /// and absent therefore look the same.
  /// </summary>
  [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"source", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
  [global::System.ComponentModel.DefaultValue(default(int))]
  public int source {
    get {return _source;}
    set {_source = value;}
  }
}

namespace taldaria {
  /// <summary>
  /// Same three tags and types as PBPacket, plus helpers that turn an instance into a byte array
  /// and back.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"common_package")]
  public class common_package : global::ProtoBuf.IExtensible {
    private global::ProtoBuf.IExtension extensionObject;
    
    public common_package() {}
    
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    
    
    private int _Opcode;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Opcode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    
    public int Opcode {
      get {return _Opcode;}
      set {_Opcode = value;}
    }
    
    private byte[] _Data;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"Data", DataFormat = global::ProtoBuf.DataFormat.Default)]
    
    public byte[] Data {
      get {return _Data;}
      set {_Data = value;}
    }
    
    private int _source;
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"source", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int source {
      get {return _source;}
      set {_source = value;}
    }

        /// <summary>
        /// protobuf-net writes into a growable stream, and only the first Position bytes of its
        /// buffer belong to the message, so only those are copied out.
        /// </summary>
        public byte[] Serialize()
        {
            byte[] serializationBytes = null;
            using (MemoryStream memStream = new MemoryStream())
            {
                global::ProtoBuf.Serializer.Serialize<common_package>(memStream, this);
                // Position equals the number of bytes written, because the stream starts empty at
                // zero and is only appended to.
                serializationBytes = new byte[memStream.Position];

                // GetBuffer returns the stream's whole internal array, sized to its capacity and
                // usually longer than what was written. Copying just Position bytes keeps the
                // unused tail out of the result.
                byte[] buffer = memStream.GetBuffer();
                System.Array.Copy(buffer, serializationBytes, serializationBytes.Length);
            }
            return serializationBytes;
        }

        /// <summary>
        /// Reads the whole array as one message with no length prefix. A null array makes the
        /// MemoryStream constructor throw ArgumentNullException, and protobuf-net's exceptions pass
        /// through because nothing is caught. Fields missing from the bytes keep the values the
        /// constructor gave them.
        /// </summary>
        public static common_package Deserialize(byte[] serializationBytes)
        {
            common_package result = null;
            using (MemoryStream memStream = new MemoryStream(serializationBytes))
            {
                result = global::ProtoBuf.Serializer.Deserialize<common_package>(memStream);
            }
            return result;
        }

  }
  
}
namespace ixmeto {
  /// <summary>
  /// Key/value pair of strings, used as the repeated extattr entries of the two siege messages
  /// below.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"awsiege_sigpara")]
  public class awsiege_sigpara : global::ProtoBuf.IExtensible {
    private global::ProtoBuf.IExtension extensionObject;
    
    public awsiege_sigpara() {}
    
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    
    
    private string _key;
    /// <summary>
    /// Required string, written as UTF-8 with a length prefix under tag 1.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"key", DataFormat = global::ProtoBuf.DataFormat.Default)]
    
    public string key {
      get {return _key;}
      set {_key = value;}
    }
    
    private string _val;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"val", DataFormat = global::ProtoBuf.DataFormat.Default)]
    
    public string val {
      get {return _val;}
      set {_val = value;}
    }
  }
  
  /// <summary>
  /// Siege message with fourteen required fields, thirteen ints and one string, plus a repeated
  /// list of key/value pairs. Its Opcode is a constant rather than a field.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"msg_awsiege_join")]
  public class msg_awsiege_join : IPacket, global::ProtoBuf.IExtensible {
        /// <summary>
        /// The five IPacket classes here each return a different constant.
        /// </summary>
        public int Opcode {get{return 9001;}}

    private global::ProtoBuf.IExtension extensionObject;
    
    public msg_awsiege_join() {}
    
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    
    
    private int _id;
    /// <summary>
    /// Required, so it is written even when it holds 0; the receiver always sees tag 1.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    
    public int id {
      get {return _id;}
      set {_id = value;}
    }
    
    private int _siegeId;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"siegeId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    
    public int siegeId {
      get {return _siegeId;}
      set {_siegeId = value;}
    }
    
    private int _fromAllianceId;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"fromAllianceId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    
    public int fromAllianceId {
      get {return _fromAllianceId;}
      set {_fromAllianceId = value;}
    }
    
    private int _fromPlayerId;
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"fromPlayerId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    
    public int fromPlayerId {
      get {return _fromPlayerId;}
      set {_fromPlayerId = value;}
    }
    
    private int _fromRace;
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"fromRace", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    
    public int fromRace {
      get {return _fromRace;}
      set {_fromRace = value;}
    }
    
    private int _fromCityId;
    [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name=@"fromCityId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    
    public int fromCityId {
      get {return _fromCityId;}
      set {_fromCityId = value;}
    }
    
    private int _fromCityOrder;
    [global::ProtoBuf.ProtoMember(7, IsRequired = true, Name=@"fromCityOrder", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    
    public int fromCityOrder {
      get {return _fromCityOrder;}
      set {_fromCityOrder = value;}
    }
    
    private string _playerName;
    /// <summary>
    /// The only string among the required fields; it is length-prefixed where the ints around it
    /// are varints.
    /// </summary>
    [global::ProtoBuf.ProtoMember(8, IsRequired = true, Name=@"playerName", DataFormat = global::ProtoBuf.DataFormat.Default)]
    
    public string playerName {
      get {return _playerName;}
      set {_playerName = value;}
    }
    
    private int _knightId;
    [global::ProtoBuf.ProtoMember(9, IsRequired = true, Name=@"knightId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    
    public int knightId {
      get {return _knightId;}
      set {_knightId = value;}
    }
    
    private int _knightName;
    [global::ProtoBuf.ProtoMember(10, IsRequired = true, Name=@"knightName", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    
    public int knightName {
      get {return _knightName;}
      set {_knightName = value;}
    }
    
    private int _knightLevel;
    [global::ProtoBuf.ProtoMember(11, IsRequired = true, Name=@"knightLevel", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    
    public int knightLevel {
      get {return _knightLevel;}
      set {_knightLevel = value;}
    }
    
    private int _knightStar;
    [global::ProtoBuf.ProtoMember(12, IsRequired = true, Name=@"knightStar", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    
    public int knightStar {
      get {return _knightStar;}
      set {_knightStar = value;}
    }
    
    private int _status;
    [global::ProtoBuf.ProtoMember(13, IsRequired = true, Name=@"status", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    
    public int status {
      get {return _status;}
      set {_status = value;}
    }
    
    private int _unitCount;
    [global::ProtoBuf.ProtoMember(14, IsRequired = true, Name=@"unitCount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    
    public int unitCount {
      get {return _unitCount;}
      set {_unitCount = value;}
    }
    
    /// <summary>
    /// Readonly list with only a getter, so protobuf-net adds decoded items to this list instead of
    /// replacing it; a fresh instance read by Deserialize starts empty. Each element is written as
    /// its own tag-15 length-delimited entry, and an empty list writes nothing.
    /// </summary>
    private readonly global::System.Collections.Generic.List<global::ixmeto.awsiege_sigpara> _extattr = new global::System.Collections.Generic.List<global::ixmeto.awsiege_sigpara>();
    [global::ProtoBuf.ProtoMember(15, Name=@"extattr", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<global::ixmeto.awsiege_sigpara> extattr {
      get { return _extattr; }
    }
  
        /// <summary>
        /// Same buffer-trimming steps as common_package.Serialize; the pairs in extattr are written
        /// inline after the scalar fields.
        /// </summary>
        public byte[] Serialize()
        {
            byte[] serializationBytes = null;
            using (MemoryStream memStream = new MemoryStream())
            {
                global::ProtoBuf.Serializer.Serialize<msg_awsiege_join>(memStream, this);
                serializationBytes = new byte[memStream.Position];

                byte[] buffer = memStream.GetBuffer();
                System.Array.Copy(buffer, serializationBytes, serializationBytes.Length);
            }
            return serializationBytes;
        }

        /// <summary>
        /// A new instance is built from the bytes, so extattr holds only the pairs found in this
        /// array.
        /// </summary>
        public static msg_awsiege_join Deserialize(byte[] serializationBytes)
        {
            msg_awsiege_join result = null;
            using (MemoryStream memStream = new MemoryStream(serializationBytes))
            {
                result = global::ProtoBuf.Serializer.Deserialize<msg_awsiege_join>(memStream);
            }
            return result;
        }

  }
  
  /// <summary>
  /// Shares field names with msg_awsiege_join but uses different tags: siegeId is tag 1 here and
  /// tag 2 there, and extattr is tag 5 instead of 15. The two messages therefore cannot read each
  /// other's bytes.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"msg_awsiege_recall")]
  public class msg_awsiege_recall : IPacket, global::ProtoBuf.IExtensible {
        public int Opcode {get{return 9002;}}

    private global::ProtoBuf.IExtension extensionObject;
    
    public msg_awsiege_recall() {}
    
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    
    
    private int _siegeId;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"siegeId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    
    public int siegeId {
      get {return _siegeId;}
      set {_siegeId = value;}
    }
    
    private int _fromAllianceId;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"fromAllianceId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    
    public int fromAllianceId {
      get {return _fromAllianceId;}
      set {_fromAllianceId = value;}
    }
    
    private int _fromPlayerId;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"fromPlayerId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    
    public int fromPlayerId {
      get {return _fromPlayerId;}
      set {_fromPlayerId = value;}
    }
    
    private int _knightId;
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"knightId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    
    public int knightId {
      get {return _knightId;}
      set {_knightId = value;}
    }
    
    /// <summary>
    /// Same add-to-existing-list behaviour as extattr in msg_awsiege_join, but under tag 5.
    /// </summary>
    private readonly global::System.Collections.Generic.List<global::ixmeto.awsiege_sigpara> _extattr = new global::System.Collections.Generic.List<global::ixmeto.awsiege_sigpara>();
    [global::ProtoBuf.ProtoMember(5, Name=@"extattr", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<global::ixmeto.awsiege_sigpara> extattr {
      get { return _extattr; }
    }
  
        /// <summary>
        /// Copies only the written bytes out of the internal buffer, as the other Serialize methods
        /// do.
        /// </summary>
        public byte[] Serialize()
        {
            byte[] serializationBytes = null;
            using (MemoryStream memStream = new MemoryStream())
            {
                global::ProtoBuf.Serializer.Serialize<msg_awsiege_recall>(memStream, this);
                serializationBytes = new byte[memStream.Position];

                byte[] buffer = memStream.GetBuffer();
                System.Array.Copy(buffer, serializationBytes, serializationBytes.Length);
            }
            return serializationBytes;
        }

        /// <summary>
        /// Throws ArgumentNullException from the MemoryStream constructor on a null array, like the
        /// other Deserialize methods.
        /// </summary>
        public static msg_awsiege_recall Deserialize(byte[] serializationBytes)
        {
            msg_awsiege_recall result = null;
            using (MemoryStream memStream = new MemoryStream(serializationBytes))
            {
                result = global::ProtoBuf.Serializer.Deserialize<msg_awsiege_recall>(memStream);
            }
            return result;
        }

  }
  
}
namespace quavania {
  /// <summary>
  /// Unlike the other IPacket classes except PBHeartBeat, it has no Serialize or Deserialize
  /// helpers of its own. Eight fields are required and only source is optional.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"msg_package")]
  public class msg_package : IPacket, global::ProtoBuf.IExtensible {
        public int Opcode {get{return 8007;}}
    

    private global::ProtoBuf.IExtension extensionObject;

    public msg_package() {}
    
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    
    
    private int _msgcode;
    /// <summary>
    /// Tags 1 to 3 follow declaration order, but the next two do not, as the next fields show.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"msgcode", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    
    public int msgcode {
      get {return _msgcode;}
      set {_msgcode = value;}
    }
    
    private int _realmid;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"realmid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    
    public int realmid {
      get {return _realmid;}
      set {_realmid = value;}
    }
    
    private int _tuid;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"tuid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    
    public int tuid {
      get {return _tuid;}
      set {_tuid = value;}
    }
    
    private int _taid;
    /// <summary>
    /// Declared before fuid but uses tag 5, while fuid uses 4. protobuf-net matches fields by tag,
    /// not by declaration order. Moving declarations is harmless, but changing a tag number breaks
    /// reading bytes written before the change.
    /// </summary>
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"taid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    
    public int taid {
      get {return _taid;}
      set {_taid = value;}
    }
    
    private int _fuid;
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"fuid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    
    public int fuid {
      get {return _fuid;}
      set {_fuid = value;}
    }
    
    private int _faid;
    [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name=@"faid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    
    public int faid {
      get {return _faid;}
      set {_faid = value;}
    }
    
    private int _mtype;
    /// <summary>
    /// Plain int written next to mdata; nothing in this class ties the two values together.
    /// </summary>
    [global::ProtoBuf.ProtoMember(7, IsRequired = true, Name=@"mtype", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    
    public int mtype {
      get {return _mtype;}
      set {_mtype = value;}
    }
    
    private byte[] _mdata;
    /// <summary>
    /// Opaque length-delimited payload under tag 8; it is required, so it is always written.
    /// </summary>
    [global::ProtoBuf.ProtoMember(8, IsRequired = true, Name=@"mdata", DataFormat = global::ProtoBuf.DataFormat.Default)]
    
    public byte[] mdata {
      get {return _mdata;}
      set {_mdata = value;}
    }
    
    private int _source;
    /// <summary>
    /// Optional with default 0, as in PBPacket, but here under tag 9.
    /// </summary>
    [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name=@"source", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int source {
      get {return _source;}
      set {_source = value;}
    }
  }
  
}
namespace teldalio {
  /// <summary>
  /// Only playerid is required. The other five fields are optional and are left out of the bytes
  /// when they hold their defaults.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"signup")]
  public class signup : IPacket, global::ProtoBuf.IExtensible {
        public int Opcode {get{return 8001;}}

    private global::ProtoBuf.IExtension extensionObject;
    
    public signup() {}
    
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    
    
    private int _playerid;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"playerid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    
    public int playerid {
      get {return _playerid;}
      set {_playerid = value;}
    }
    
    /// <summary>
    /// Initialized to string.Empty to match DefaultValue(""), so an empty nick is not written and a
    /// missing tag leaves "" rather than null. A new instance and a decoded one with no nick
    /// therefore look the same.
    /// </summary>
    private string _nick = string.Empty;
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"nick", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string nick {
      get {return _nick;}
      set {_nick = value;}
    }
    
    private int _realmid;
    /// <summary>
    /// Optional here, while msg_package declares realmid as required. A zero is omitted in this
    /// class but always written there.
    /// </summary>
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"realmid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int realmid {
      get {return _realmid;}
      set {_realmid = value;}
    }
    
    private int _allianceid;
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"allianceid", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int allianceid {
      get {return _allianceid;}
      set {_allianceid = value;}
    }
    
    private int _source;
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"source", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    [global::System.ComponentModel.DefaultValue(default(int))]
    public int source {
      get {return _source;}
      set {_source = value;}
    }
    
    private string _cver = string.Empty;
    /// <summary>
    /// Same empty-string default as nick, so an unset cver costs no bytes on the wire.
    /// </summary>
    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"cver", DataFormat = global::ProtoBuf.DataFormat.Default)]
    [global::System.ComponentModel.DefaultValue("")]
    public string cver {
      get {return _cver;}
      set {_cver = value;}
    }

        /// <summary>
        /// Copies the first Position bytes of the stream's buffer, so an instance with only
        /// playerid set yields just that field's key and varint.
        /// </summary>
        public byte[] Serialize()
        {
            byte[] serializationBytes = null;
            using (MemoryStream memStream = new MemoryStream())
            {
                global::ProtoBuf.Serializer.Serialize<signup>(memStream, this);
                serializationBytes = new byte[memStream.Position];

                byte[] buffer = memStream.GetBuffer();
                System.Array.Copy(buffer, serializationBytes, serializationBytes.Length);
            }
            return serializationBytes;
        }

        /// <summary>
        /// Optional fields missing from the bytes keep their initializer values, "" for the strings
        /// and 0 for the ints.
        /// </summary>
        public static signup Deserialize(byte[] serializationBytes)
        {
            signup result = null;
            using (MemoryStream memStream = new MemoryStream(serializationBytes))
            {
                result = global::ProtoBuf.Serializer.Deserialize<signup>(memStream);
            }
            return result;
        }
  }
  
}
namespace dorbenex {
  /// <summary>
  /// This has the same tags and types as ixmeto.awsiege_sigpara, so the two encode and decode each
  /// other's bytes.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"sigpara")]
  public class sigpara : global::ProtoBuf.IExtensible {
    private global::ProtoBuf.IExtension extensionObject;
    
    public sigpara() {}
    
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    
    
    private string _key;
    /// <summary>
    /// The tag numbers and string types of key and val are what make this class match its
    /// counterpart; renumbering either one breaks that match.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"key", DataFormat = global::ProtoBuf.DataFormat.Default)]
    
    public string key {
      get {return _key;}
      set {_key = value;}
    }
    
    private string _val;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"val", DataFormat = global::ProtoBuf.DataFormat.Default)]
    
    public string val {
      get {return _val;}
      set {_val = value;}
    }
  }  
}
