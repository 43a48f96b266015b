using fortress;

namespace SELSAREN.DataTable
{
    /// <summary>
    /// The gear level-up table ("gearLevelUp"), JSON like the other tables: "data" maps a gear's
    /// GDS id to its levels, and each level (the level the gear has now) to the GearLevelUp row for
    /// reaching the next one.
    /// </summary>
    public class GearLevelUpDataTable : GDS
    {
        private const string FILE_NAME = "gearLevelUp";

        private static GearLevelUpDataTable instance;

        public static GearLevelUpDataTable GetInstance()
        {
            if (instance == null)
            {
                instance = new GearLevelUpDataTable();
                instance.Init();
            }
            return instance;
        }

        public override string GetFileName()
        {
            return FILE_NAME;
        }

        public void LoadGdsFromLocal()
        {
            loadDataFromLocal(FILE_NAME);
        }

        /// <summary>
        /// Saves a downloaded table and loads it.
        /// </summary>
        public void SaveGearGds(byte[] bytes)
        {
            setData(bytes, FILE_NAME, true, false);
        }

        /// <summary>
        /// The row for raising the gear from this level; null when the table has none (the gear
        /// is at its top level, or the table is not loaded).
        /// </summary>
        public GearLevelUp GetArmLevelData(int gdsId, int level)
        {
            HashObject data = getData();
            if (data == null || data[gdsId.ToString()] == null || data[gdsId.ToString()][level.ToString()] == null)
            {
                return null;
            }
            return new GearLevelUp(data[gdsId.ToString()][level.ToString()]);
        }

        /// <summary>
        /// The might gained by a level-up try from this level, on success or on failure; 0 without
        /// a row.
        /// </summary>
        public int GetStrengthenMight(int gdsId, int level, bool success)
        {
            GearLevelUp levelUp = GetArmLevelData(gdsId, level);
            if (levelUp == null)
            {
                return 0;
            }
            return success ? levelUp.successMight : levelUp.failMight;
        }
    }
}
