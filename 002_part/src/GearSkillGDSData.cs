/*
 * Typed model of a gear skill JSON response, in which each JasonDataAttribute names the JSON key
 * its field maps to. The constructors create empty dictionaries, so a newly built object holds no
 * null collections.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JasonReflection;

[Serializable]
public class GearSkillGDSData  {
    //"ok":0,
    [JasonDataAttribute("ok")]
        public bool isOk;

    //"data":
    [JasonDataAttribute("data")]
        public Dictionary<int,SkillData> skillDatas;

    public GearSkillGDSData() {
        skillDatas = new Dictionary<int, SkillData>();
    }

	[Serializable]
    public class SkillData {

        /// <summary>
        /// Unlike the fields around it, skillId carries no JasonDataAttribute, so no JSON key is
        /// named for it.
        /// </summary>
        public int skillId;
        //"type":2000,
        [JasonDataAttribute("type")]
            public int propType; //提升属性类型

        //"subType":
        //[20007,40007,60007,80007],
        [JasonDataAttribute("subType")]
            public string jobType;//卡片战法职业类型

        //"color":5,
        [JasonDataAttribute("color")]
            public string skillColor;
        //"level":
        [JasonDataAttribute("level")]
            public Dictionary<string,float> skillLevels;//卡片1级，2级，3级

        //"stone":{"0":1,"1":2,"2":3,"3":4,"4":5,"5":6,"6":7,"7":8,"8":9}

        [JasonDataAttribute("stone")]
            public Dictionary<int,float> stoneLevels;//宝石0，1，2.。。短形图标对应的值

        public SkillData() {
            skillLevels = new Dictionary<string, float>();
            stoneLevels = new Dictionary<int, float>();
        }
    }
}
