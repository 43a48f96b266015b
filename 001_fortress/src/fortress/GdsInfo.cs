namespace fortress
{
    /// <summary>
    /// One downloaded table on its way to the disk: its kind (SaveGdsToLocal's type codes), the
    /// bytes, the server version to record once saved, and how to load it. CheckGds also uses one
    /// to carry the server versions and md5 checksums of the gear tables.
    /// </summary>
    public class GdsInfo
    {
        public int GdsType { get; set; }
        public byte[] GdsContent { get; set; }
        public int ServerGdsVersion { get; set; }
        /// <summary>Race of a string table.</summary>
        public int RaceId { get; set; }
        public bool LoadToRam { get; set; }
        public bool BReload { get; set; }

        public int ServerGearGdsVersion { get; set; }
        public int ServerGearSkillGdsVersion { get; set; }
        public int ServerGearSkillLevelGdsVersion { get; set; }
        public int ServerGearEnhanceGdsVersion { get; set; }
        public int ServerGearSysGdsVersion { get; set; }
        public string ServerGearMd { get; set; }
        public string ServerGearSkillMd { get; set; }
        public string ServerGearSkillLevelMd { get; set; }
        public string ServerGearEnhanceMd { get; set; }
    }
}
