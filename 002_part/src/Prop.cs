/*
 * Builds PropVO snapshots of items. Static data comes from the Datas item list and from localized
 * strings. The owned count and some boost durations come from the seed given to init, so init must
 * run before any lookup.
 */
using System;
using UnityEngine;
using fortress;

[System.Serializable]
public class Prop {
    [NonSerialized]
    private static Prop _instance = null;
    private Prop() { }
    public static Prop getInstance() {
        if(_instance == null) {
            _instance = new Prop();
            GameMain.instance().resgisterRestartFunc(new DelegateCallable(delegate() { _instance = null; return null as Prop; }));
        }
        return _instance;
    }
    
    private HashObject seed;
    public virtual void init(HashObject seed) {
        this.seed = seed;
    }
    // All props infomation
    public virtual PropVO getBoostCombatProp(int pid) {
        PropVO r = getPropById(pid);
        string durationTimeStr = null;
        // Only these four ids read a duration from the seed's bonus table. For any other id, or
        // when the string is empty or missing, expire stays as getPropById left it.
        switch(pid) {
            case 261:
            case 262:
                durationTimeStr = seed["bonus"]["bC2600"]["bT2601"].Value as string;
                break;
            case 271:
            case 272:
                durationTimeStr = seed["bonus"]["bC2700"]["bT2701"].Value as string;
                break;

        }
        if(!String.IsNullOrEmpty(durationTimeStr))
            r.expire = (long)Global.parseTime(durationTimeStr);
        return r;
    }
    public virtual PropVO getPropById(int pid) {
        HashObject itemlist = Datas.instance().itemlist();
        PropVO r = null;
        HashObject item = null;
        r = new PropVO();
        r.id = pid;
        // Item data is keyed as "i" plus the id, so id 5 gives "i5". The same key form is used for
        // the name, the description and the owned count.
        item = itemlist["i" + r.id];
        r.name = Data.getArString("itemName.i" + r.id);
        r.description = Data.getArString("itemDesc.i" + r.id);
        r.price = Global.INT32(item["price"]);
        r.category = Global.INT32(item["category"]);
        r.propNum = getPropNum(r.id);

        return r;
    }
    // The speed-up props: the hourglasses, shortest first
    public virtual UnityScript.Lang.Array getSpeedUpPropList() {
        UnityScript.Lang.Array list = new UnityScript.Lang.Array();
        foreach(int pid in SpeedUp.hourGlassIds)
            list.Push(getPropById(pid));
        return list;
    }
    // My props
    public virtual int getPropNum(int pid) {
        // An id with no entry under the seed's items counts as zero owned.
        object count = (seed["items"]["i" + pid] == null ? null : seed["items"]["i" + pid].Value);
        return count == null ? 0 : Global.INT32(count);
    }
}
