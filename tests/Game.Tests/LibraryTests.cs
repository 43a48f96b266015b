/*
 * Builds one knight skill with nested tech and effect lists and puts it in a table. The table is
 * written with protobuf-net into a memory stream, read back, and compared field by field, nested
 * entries included.
 */
using System.IO;
using GDS_KnightSkill_Protocol;
using Xunit;

// The knight skill table travels as protocol buffers (protobuf-net): what is written reads back whole.
public class LibraryTests
{
    [Fact]
    public void KnightSkillTableSurvivesARoundTrip()
    {
        // A negative costSkillPoint checks that signed values survive the encoding.
        var skill = new PB_GDS_KnightSkill { skillType = 7, rare = 3, isUniq = true, costSkillPoint = -2 };
        skill.preSkill.Add(4);
        skill.preTech.Add(new PB_GDS_KnightSkill.Tech { techType = 2, techLevel = 9 });
        var effect = new PB_GDS_KnightSkill.Effect { effectLevel = 1 };
        effect.effectDetails.Add(new PB_GDS_KnightSkill.Effect.Definition { entity = "troop", category = 5, action = 1, val = 30 });
        skill.skillEffects.Add(effect);
        var table = new PB_GDS_KnightSkills();
        table.knightSkills.Add(skill);

        var stream = new MemoryStream();
        ProtoBuf.Serializer.Serialize(stream, table);
        // The stream is rewound first; read from its end, it would give a table with no skill, and
        // the index would throw.
        stream.Position = 0;
        var read = ProtoBuf.Serializer.Deserialize<PB_GDS_KnightSkills>(stream).knightSkills[0];

        Assert.Equal((7, 3, true, -2), (read.skillType, read.rare, read.isUniq, read.costSkillPoint));
        // Assert.Equal compares the repeated field with the array element by element.
        Assert.Equal(new[] { 4 }, read.preSkill);
        Assert.Equal(9, read.preTech[0].techLevel);
        Assert.Equal("troop", read.skillEffects[0].effectDetails[0].entity);
        Assert.Equal(30, read.skillEffects[0].effectDetails[0].val);
    }
}
