/// <summary>
/// Tracks a regenerating energy pool for PVE play. SetDataBySeed loads the cap and recovery
/// interval from a seed's config block, and the current count, deadline and daily counters from its
/// data block; RefreshData later refills the pool to its cap. Update is meant to be polled: it
/// recomputes timeRemaining against GameMain.unixtime() and adds one point each time the deadline
/// passes while below MAX_Energy, restarting the interval from now. addEnergy and minusEnergy
/// change the count by one and also restart the interval. The daily item-use counter picks which
/// config entry names the next potion and caps how many may be used.
/// </summary>
[System.Serializable]
public class PVEEnergy {

    public string name;
    public int common_iid = 0;
    public int itemId = 0;
    public int MAX_Energy = 0;
    protected int _curEnergy = 0;
    protected int _curItemOrder = 0;
    public long timeRemaining = 0;
    protected long _curEnergyEndTime = 0;
    public long oneEnergyRecoverTime = 0L;
    public HashObject energyData = null;
    public HashObject energyConfig = null;
    public int maxEnergyOrder = 0;
    public int maxCommonLimit = 0;
    protected int _curCommonUsed = 0;
    
    public virtual int GetCurEnergy() {
        return _curEnergy;
    }
    
    public virtual int GetCurCommonUsed() {
        return _curCommonUsed;
    }
    
    public virtual void Update() {
        // timeRemaining is refreshed even while the pool is full, so it goes negative and keeps
        // falling while capped.
        timeRemaining = (_curEnergyEndTime - GameMain.unixtime());
        if (_curEnergy >= MAX_Energy) {
            return;
        }
        if (timeRemaining <= 0) {
            _curEnergy = (_curEnergy + 1);
            _curEnergyEndTime = (GameMain.unixtime() + oneEnergyRecoverTime);
        }
    }
    
    public virtual void addEnergy() {
        _curEnergy = (_curEnergy + 1);
        _curEnergyEndTime = (GameMain.unixtime() + oneEnergyRecoverTime);
    }
    
    public virtual void minusEnergy() {
        _curEnergy = (_curEnergy - 1);
        _curEnergyEndTime = (GameMain.unixtime() + oneEnergyRecoverTime);
    }
    
    public virtual bool isEnergyLimited() {
        return _curEnergy >= MAX_Energy;
    }
    
    public virtual long getEnergyTimeRemaining() {
        return timeRemaining;
    }
    
    /// <summary>
    /// The deadline is set to now while the count sits at MAX_Energy, so Update returns at the cap
    /// check until something spends energy.
    /// </summary>
    public virtual void RefreshData(HashObject param) {
        _curItemOrder = fortress.Global.INT32(param["today_use_times"]);
        _curEnergyEndTime = GameMain.unixtime();
        _curEnergy = MAX_Energy;
        UnityEngine.Debug.Log((("energy name is "+name) as string));
    }
    
    public virtual int GetNextPotionID() {
        // Config keys are 1-based: with 2 uses today this reads "item_time3".
        return fortress.Global.INT32(energyConfig[("item_time" + (_curItemOrder + 1))]);
    }
    
    public virtual bool CheckAvailableEnergyOrder() {
        return _curItemOrder < maxEnergyOrder;
    }
    
    public virtual void SetDataBySeed(HashObject seed) {
        if (seed["energy_config"] != null) {
            energyConfig = seed["energy_config"];
            MAX_Energy = fortress.Global.INT32(energyConfig["base_limit"].Value);
            oneEnergyRecoverTime = fortress.Global.INT64(energyConfig["interval"].Value);
            maxEnergyOrder = fortress.Global.INT32(energyConfig["item_use_limit"].Value);
            // An absent item_common_limit is stored as -1.
            if (energyConfig["item_common_limit"] != null) maxCommonLimit = fortress.Global.INT32(energyConfig["item_common_limit"].Value); else maxCommonLimit = -1;
            common_iid = fortress.Global.INT32(energyConfig["item_common"]);
        }
        // An absent or empty data block leaves the earlier count, deadline and counters unchanged.
        if (seed["energy_data"] != null && seed["energy_data"].Table.Count != 0) {
            energyData = seed["energy_data"];
            _curItemOrder = fortress.Global.INT32(energyData["today_use_times"].Value);
            _curEnergy = fortress.Global.INT32(energyData["energy"].Value);
            _curEnergyEndTime = fortress.Global.INT64(energyData["next_uptime"].Value);
            _curCommonUsed = fortress.Global.INT32(energyData["today_item_common_use_times"].Value);
        }
    }
}
