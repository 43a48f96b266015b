using UnityEngine;

namespace fortress.Models.Gear
{
    public class GearViewObject
    {
        public enum GearAttributeType
        {
            Invalid,
            Attack,       // 攻击
            Life,         // 生命值
            TroopLimit,   // 带兵量
            Load,         // 负重
            Speed,         // 速度
            Atkdebuff,//攻击debuff减半
            Lifdebuff,//生命debuff减半
        };

        public struct GearAttribute
        {
            public GearAttributeType type;//enum to identify a attribute is attack/life/...
            /// <summary>
            /// Text already formatted for UI display; it is not parsed back into a number.
            /// </summary>
            public string value;//the string for UI (text)

            public GearAttribute(GearAttributeType inType, string inValue)
            {
                type = inType;
                value = inValue;
            }
        }

        public GearViewObject()
        {

        }
        //Game ID 0-----------------
        public int id { get; set; }
        //勇者锻炼序列
        public bool isLegend { get; set; }
        //勇者锻炼等级
        public int legendLevel { get; set; }
        //equipment iconName
        public string iconName { get; set; }
        //equipment name 
        public string name { get; set; }
        //equipment Quality
        public int level { get; set; }//we can calculate the Quality according to the value of the 'level'
        //equipment slot
        public int[] jewelSlotsInfo { get; set; }
        //owner hero's name
        public string ownerHeroName { get; set; }
        //equipment attribute
        public GearAttribute[] attributes { get; set; }
        //rarity
        public int rarity { get; set; }
        //gear type
        public Constant.GearType gearType { get; set; }
        //star level
        public int starLevel { get; set; }
        //装备的额外技能属性
        public GearAttribute[] skillAttributes { get; set; }
        //已经解锁的技能最大等级
        public int lastActiveSkillIndex { get; set; }
    }
}
