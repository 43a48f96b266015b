/// <summary>
/// Builds an Arm from one row of gear table data, looked up by the gear id as a string. The static
/// index fields give the columns to read, and each value is converted with fortress.Global.INT32.
/// The four skill columns starting at column 7 each become an ArmSkill in the matching slot.
/// </summary>
public static class GearDataFactory
{ 
    private static int PIC_INDEX = 0;
    private static int RARE_INDEX = 1;
    private static int TYPE_INDEX = 2;
    private static int REQ_INDEX = 3;
    private static int SKILL_1_INDEX = 7;
    private static int ATK_INDEX = 15;
    private static int HP_INDEX = 16;
    private static int TROOP_LIMIT_INDEX = 17;
    /// <summary>
    /// A skill column holding this value marks an empty slot, so no ArmSkill is created for it.
    /// </summary>
    private static int NO_SKILL = 20000000;
    private static int SKILL_COUNT = 4;

    public static Arm CreateArm(int gearId)
    {
        GearGDS gds = GearGDS.instance();
        
        Arm gear = new Arm();
        gear.GDSID = gearId;
        string id = gearId.ToString();
        string pic = GearGDSCS.GetItemValue(id, PIC_INDEX);
        int rare = fortress.Global.INT32(GearGDSCS.GetItemValue(id, RARE_INDEX));
        int type = fortress.Global.INT32(GearGDSCS.GetItemValue(id, TYPE_INDEX));
        int atk = fortress.Global.INT32(GearGDSCS.GetItemValue(id, ATK_INDEX));
        int hp = fortress.Global.INT32(GearGDSCS.GetItemValue(id, HP_INDEX));
        int limit = fortress.Global.INT32(GearGDSCS.GetItemValue(id, TROOP_LIMIT_INDEX));

        gear.Rare = rare;
        gear.Attack = atk;
        gear.HP = hp;
        gear.TroopLimit = limit;
        gear.Category = type;
        for (int i = 0; i < SKILL_COUNT; ++i)
        {
            // Skill columns are contiguous: slot i reads column 7 + i, so slots 0 to 3 read
            // columns 7 through 10.
            int skillId = fortress.Global.INT32(GearGDSCS.GetItemValue(id, SKILL_1_INDEX + i));

            if (skillId != NO_SKILL)
            {
                ArmSkill armSkill = new ArmSkill();
                // A NO_SKILL column leaves gear.Skills[i] as Arm created it, so skills only in
                // columns 7 and 9 fill indices 0 and 2.
                gear.Skills[i] = armSkill;
                armSkill.Position = i;
                armSkill.ID = skillId;
            }
        }
        gear.SkillLevel = 1;
        return gear;
    }
}
