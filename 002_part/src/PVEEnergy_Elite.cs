/// <summary>
/// Same energy pool, but it reads the elite_-prefixed keys under elite_energy_config and names the
/// next potion through elite_item_timeN; the elite_energy_data block still uses the unprefixed
/// field names such as energy and next_uptime.
/// </summary>
[System.Serializable]
public class PVEEnergy_Elite : PVEEnergy {
    
    public override void SetDataBySeed(HashObject seed) {
        if (seed["elite_energy_config"] != null) {
            energyConfig = seed["elite_energy_config"];
            MAX_Energy = fortress.Global.INT32(energyConfig["elite_base_limit"].Value);
            oneEnergyRecoverTime = fortress.Global.INT64(energyConfig["elite_interval"].Value);
            maxEnergyOrder = fortress.Global.INT32(energyConfig["elite_item_use_limit"].Value);
            if (energyConfig["elite_item_common_limit"] != null) maxCommonLimit = fortress.Global.INT32(energyConfig["elite_item_common_limit"].Value); else maxCommonLimit = -1;
            common_iid = fortress.Global.INT32(energyConfig["elite_item_common"]);
        }
        // As in the base class, an absent or empty data table keeps the earlier state.
        if (seed["elite_energy_data"] != null && seed["elite_energy_data"].Table.Count != 0) {
            energyData = seed["elite_energy_data"];
            _curItemOrder = fortress.Global.INT32(energyData["today_use_times"].Value);
            _curEnergy = fortress.Global.INT32(energyData["energy"].Value);
            _curEnergyEndTime = fortress.Global.INT64(energyData["next_uptime"].Value);
            _curCommonUsed = fortress.Global.INT32(energyData["today_item_common_use_times"].Value);
        }
    }
    
    public override int GetNextPotionID() {
        // With _curItemOrder at 0 this reads "elite_item_time1".
        return fortress.Global.INT32(energyConfig[("elite_item_time" + (_curItemOrder + 1))]);
    }
}
