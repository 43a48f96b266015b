/*
 * Defines the protobuf-net message contracts for knight skill data. PB_GDS_KnightSkills is the
 * root message and holds a repeated list of PB_GDS_KnightSkill records, and each record nests
 * Tech, UpgradeScroll, Effect (with its own Definition) and SlotWeight messages.
 * KnightSkillGDSProtoBuf deserializes a PB_GDS_KnightSkills from a .bytes blob, then indexes its
 * records by skillType and by rare. The ProtoMember tag numbers, not the property names, fix the
 * wire layout, so renumbering or reusing a tag breaks reading of bytes that were already saved or
 * bundled. Every type implements IExtensible, so fields with tags it does not declare are kept in
 * an extension object instead of being lost.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace GDS_KnightSkill_Protocol {


    /// <summary>
    /// One skill record. KnightSkillGDSProtoBuf keys it by skillType, so when two records share a
    /// skillType only the later one stays in that lookup.
    /// </summary>
    [Serializable, ProtoContract(Name = @"PB_GDS_KnightSkill")]
    public class PB_GDS_KnightSkill : IExtensible
    {
        private int _rare;
        /// <summary>
        /// With IsRequired = true, protobuf-net writes this value even when it is 0, so every
        /// scalar member of the record is on the wire. TwosComplement is the plain varint encoding,
        /// in which a negative int takes ten bytes. The value is later cast to Constant.RareLevel
        /// and used as the key of the rarity-to-skillType map.
        /// </summary>
        [ProtoMember(1, IsRequired = true, Name = @"rare", DataFormat = DataFormat.TwosComplement)]
        public int rare
        {
            get { return _rare; }
            set { _rare = value; }
        }

        private bool _isUniq;
        /// <summary>
        /// A bool with DataFormat.Default is written as a varint 0 or 1.
        /// </summary>
        [ProtoMember(2, IsRequired = true, Name = @"isUniq", DataFormat = DataFormat.Default)]
        public bool isUniq
        {
            get { return _isUniq; }
            set { _isUniq = value; }
        }

        private int _category;
        [ProtoMember(3, IsRequired = true, Name = @"category", DataFormat = DataFormat.TwosComplement)]
        public int category
        {
            get { return _category; }
            set { _category = value; }
        }

        /// <summary>
        /// Repeated fields are exposed as get-only readonly lists. protobuf-net adds decoded
        /// elements to the existing list, so the list is never null and an absent field leaves it
        /// empty. The field is not marked IsPacked, so each int is written with its own tag.
        /// </summary>
        private readonly List<int> _preSkill = new List<int>();
        [ProtoMember(4, Name = @"preSkill", DataFormat = DataFormat.TwosComplement)]
        public List<int> preSkill
        {
            get { return _preSkill; }
        }

        private readonly List<Tech> _preTech = new List<Tech>();
        /// <summary>
        /// Each element is a nested Tech message, written as its own length-delimited field under
        /// tag 5.
        /// </summary>
        [ProtoMember(5, Name = @"preTech", DataFormat = DataFormat.Default)]
        public List<Tech> preTech
        {
            get { return _preTech; }
        }

        private int _costSkillPoint;
        [ProtoMember(6, IsRequired = true, Name = @"costSkillPoint", DataFormat = DataFormat.TwosComplement)]
        public int costSkillPoint
        {
            get { return _costSkillPoint; }
            set { _costSkillPoint = value; }
        }

        private readonly List<UpgradeScroll> _upgradeScrolls = new List<UpgradeScroll>();
        /// <summary>
        /// Each element carries a fromLevel/toLevel range together with a scroll type and count;
        /// the order of elements is kept as stored.
        /// </summary>
        [ProtoMember(7, Name = @"upgradeScrolls", DataFormat = DataFormat.Default)]
        public List<UpgradeScroll> upgradeScrolls
        {
            get { return _upgradeScrolls; }
        }

        private readonly List<Effect> _skillEffects = new List<Effect>();
        /// <summary>
        /// GetMoraleUpwardPersent scans this list in order for an Effect whose effectLevel matches.
        /// It takes the val of that Effect's first Definition, so element order matters here.
        /// </summary>
        [ProtoMember(8, Name = @"skillEffects", DataFormat = DataFormat.Default)]
        public List<Effect> skillEffects
        {
            get { return _skillEffects; }
        }

        private readonly List<int> _starEffects = new List<int>();
        /// <summary>
        /// Plain ints with the same unpacked encoding as preSkill.
        /// </summary>
        [ProtoMember(9, Name = @"starEffects", DataFormat = DataFormat.TwosComplement)]
        public List<int> starEffects
        {
            get { return _starEffects; }
        }

        private int _knightPos;
        [ProtoMember(10, IsRequired = true, Name = @"knightPos", DataFormat = DataFormat.TwosComplement)]
        public int knightPos
        {
            get { return _knightPos; }
            set { _knightPos = value; }
        }

        private int _inMarching;
        [ProtoMember(11, IsRequired = true, Name = @"inMarching", DataFormat = DataFormat.TwosComplement)]
        public int inMarching
        {
            get { return _inMarching; }
            set { _inMarching = value; }
        }

        private int _cityNum;
        [ProtoMember(12, IsRequired = true, Name = @"cityNum", DataFormat = DataFormat.TwosComplement)]
        public int cityNum
        {
            get { return _cityNum; }
            set { _cityNum = value; }
        }

        private int _tileType;
        [ProtoMember(13, IsRequired = true, Name = @"tileType", DataFormat = DataFormat.TwosComplement)]
        public int tileType
        {
            get { return _tileType; }
            set { _tileType = value; }
        }

        private readonly List<SlotWeight> _freeSlotWeights = new List<SlotWeight>();
        /// <summary>
        /// freeSlotWeights and priceSlotWeights share the SlotWeight element type. Their separate
        /// tags, 14 and 15, keep the two lists apart on the wire.
        /// </summary>
        [ProtoMember(14, Name = @"freeSlotWeights", DataFormat = DataFormat.Default)]
        public List<SlotWeight> freeSlotWeights
        {
            get { return _freeSlotWeights; }
        }

        private readonly List<SlotWeight> _priceSlotWeights = new List<SlotWeight>();
        [ProtoMember(15, Name = @"priceSlotWeights", DataFormat = DataFormat.Default)]
        public List<SlotWeight> priceSlotWeights
        {
            get { return _priceSlotWeights; }
        }

        private int _skillType;
        /// <summary>
        /// Identity of the record: KnightSkillGDSProtoBuf uses it as the key of mData and stores it
        /// in the per-rarity lists.
        /// </summary>
        [ProtoMember(16, IsRequired = true, Name = @"skillType", DataFormat = DataFormat.TwosComplement)]
        public int skillType
        {
            get { return _skillType; }
            set { _skillType = value; }
        }

        private int _skillBook;
        /// <summary>
        /// GetSkillIconID returns this value for a known skillType.
        /// </summary>
        [ProtoMember(17, IsRequired = true, Name = @"skillBook", DataFormat = DataFormat.TwosComplement)]
        public int skillBook
        {
            get { return _skillBook; }
            set { _skillBook = value; }
        }

        /// <summary>
        /// Starts null. Extensible.GetExtensionObject creates it only when createIfMissing is true,
        /// and protobuf-net uses it to hold fields whose tags this class does not declare.
        /// </summary>
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

        /// <summary>
        /// Element of preTech. Tags 1 and 2 are scoped to this message, so they do not clash with
        /// the outer record's tags 1 and 2.
        /// </summary>
        [Serializable, ProtoContract(Name = @"Tech")]
        public class Tech : IExtensible
        {
            private int _techType;
            [ProtoMember(1, IsRequired = true, Name = @"techType", DataFormat = DataFormat.TwosComplement)]
            public int techType
            {
                get { return _techType; }
                set { _techType = value; }
            }

            private int _techLevel;
            [ProtoMember(2, IsRequired = true, Name = @"techLevel", DataFormat = DataFormat.TwosComplement)]
            public int techLevel
            {
                get { return _techLevel; }
                set { _techLevel = value; }
            }

            private IExtension extensionObject;
            IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
        }


        /// <summary>
        /// One entry of upgradeScrolls. All four ints are required, so each is written even when it
        /// is 0.
        /// </summary>
        [Serializable, ProtoContract(Name = @"UpgradeScroll")]
        public class UpgradeScroll : IExtensible
        {
            private int _fromLevel;
            [ProtoMember(1, IsRequired = true, Name = @"fromLevel", DataFormat = DataFormat.TwosComplement)]
            public int fromLevel
            {
                get { return _fromLevel; }
                set { _fromLevel = value; }
            }

            private int _toLevel;
            [ProtoMember(2, IsRequired = true, Name = @"toLevel", DataFormat = DataFormat.TwosComplement)]
            public int toLevel
            {
                get { return _toLevel; }
                set { _toLevel = value; }
            }

            private int _scrollType;
            [ProtoMember(3, IsRequired = true, Name = @"scrollType", DataFormat = DataFormat.TwosComplement)]
            public int scrollType
            {
                get { return _scrollType; }
                set { _scrollType = value; }
            }

            private int _scrollNum;
            [ProtoMember(4, IsRequired = true, Name = @"scrollNum", DataFormat = DataFormat.TwosComplement)]
            public int scrollNum
            {
                get { return _scrollNum; }
                set { _scrollNum = value; }
            }

            private IExtension extensionObject;
            IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
        }


        /// <summary>
        /// Groups effectDetails under one effectLevel. A record can hold several Effect entries,
        /// and the lookup by level takes the first match that has details.
        /// </summary>
        [Serializable, ProtoContract(Name = @"Effect")]
        public class Effect : IExtensible
        {
            private int _effectLevel;
            [ProtoMember(1, IsRequired = true, Name = @"effectLevel", DataFormat = DataFormat.TwosComplement)]
            public int effectLevel
            {
                get { return _effectLevel; }
                set { _effectLevel = value; }
            }

            private readonly List<Definition> _effectDetails = new List<Definition>();
            [ProtoMember(2, Name = @"effectDetails", DataFormat = DataFormat.Default)]
            public List<Definition> effectDetails
            {
                get { return _effectDetails; }
            }


            /// <summary>
            /// One detail row of an Effect. The required string entity is written as a
            /// length-delimited UTF-8 field, and the three ints use varint encoding.
            /// </summary>
            [Serializable, ProtoContract(Name = @"Definition")]
            public class Definition : IExtensible
            {
                private string _entity;
                [ProtoMember(1, IsRequired = true, Name = @"entity", DataFormat = DataFormat.Default)]
                public string entity
                {
                    get { return _entity; }
                    set { _entity = value; }
                }

                private int _category;
                [ProtoMember(2, IsRequired = true, Name = @"category", DataFormat = DataFormat.TwosComplement)]
                public int category
                {
                    get { return _category; }
                    set { _category = value; }
                }

                private int _action;
                [ProtoMember(3, IsRequired = true, Name = @"action", DataFormat = DataFormat.TwosComplement)]
                public int action
                {
                    get { return _action; }
                    set { _action = value; }
                }

                private int _val;
                [ProtoMember(4, IsRequired = true, Name = @"val", DataFormat = DataFormat.TwosComplement)]
                public int val
                {
                    get { return _val; }
                    set { _val = value; }
                }

                private IExtension extensionObject;
                IExtension IExtensible.GetExtensionObject(bool createIfMissing)
                { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
            }

            private IExtension extensionObject;
            IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
        }


        /// <summary>
        /// A (slot, weight) pair used by both freeSlotWeights and priceSlotWeights.
        /// </summary>
        [Serializable, ProtoContract(Name = @"SlotWeight")]
        public class SlotWeight : IExtensible
        {
            private int _slot;
            [ProtoMember(1, IsRequired = true, Name = @"slot", DataFormat = DataFormat.TwosComplement)]
            public int slot
            {
                get { return _slot; }
                set { _slot = value; }
            }

            private int _weight;
            [ProtoMember(2, IsRequired = true, Name = @"weight", DataFormat = DataFormat.TwosComplement)]
            public int weight
            {
                get { return _weight; }
                set { _weight = value; }
            }

            private IExtension extensionObject;
            IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
        }

    }


    /// <summary>
    /// Root message of the knight skill blob.
    /// ProtoBuf.Serializer.Deserialize&lt;PB_GDS_KnightSkills&gt; reads a whole file into it, and
    /// the records come out in the order they were stored.
    /// </summary>
    [Serializable, ProtoContract(Name = @"PB_GDS_KnightSkills")]
    public class PB_GDS_KnightSkills : IExtensible
    {
        /// <summary>
        /// Empty rather than null when the blob holds no records, so iterating it needs no null
        /// check.
        /// </summary>
        private readonly List<PB_GDS_KnightSkill> _knightSkills = new List<PB_GDS_KnightSkill>();
        [ProtoMember(1, Name = @"knightSkills", DataFormat = DataFormat.Default)]
        public List<PB_GDS_KnightSkill> knightSkills
        {
            get { return _knightSkills; }
        }

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

}
