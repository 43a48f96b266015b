/*
 * Keeps one shared RallyPoint that holds the player seed passed to init and uses it to warn about
 * weak marches, list a city's active marches, recall a march and fetch one march's details.
 * instance builds the object lazily and registers a restart callback that clears it, so after a
 * restart a new object is made and init must run again before checkMarchWarn or recall read the
 * seed. The nested Callback wraps a lambda so it can be passed where game, march and network code
 * take a Boo ICallable.
 */
using System;
using fortress;

[Serializable]
public class RallyPoint
{
    [NonSerialized]
    static RallyPoint singleton;

    HashObject seed;

    class Callback : Boo.Lang.ICallable
    {
        Func<object[], object> body;

        public Callback(Func<object[], object> body)
        {
            this.body = body;
        }

        public object Call(object[] args)
        {
            return body(args);
        }
    }

    public RallyPoint()
    {
    }

    public static RallyPoint instance()
    {
        if (singleton == null) {
            singleton = new RallyPoint();
            // On restart the singleton is dropped, so the next instance call builds a fresh one
            // with no seed.
            GameMain.instance().resgisterRestartFunc(new Callback((args) => {
                singleton = null;
                return null;
            }));
        }
        return singleton;
    }

    public virtual void init(HashObject sd)
    {
        seed = sd;
    }

    public virtual bool checkMarchWarn(HashObject slotInfo, UnityScript.Lang.Array troopList)
    {
        if (slotInfo == null) return false;
        long now = GameMain.unixtime();
        // No warning while beginner protection has not expired, that is, while its expiry time is
        // now or later.
        if (Global.INT64(seed["player"]["beginnerProtectionExpireUnixTime"]) >= now) return false;
        int tileType = Global.INT32(slotInfo["tileType"]);
        int tileUserId = Global.INT32(slotInfo["tileUserId"]);
        int tileCityId = Global.INT32(slotInfo["tileCityId"]);
        HashObject gameData = Datas.instance().getGameData();
        long defenceSoldiersVersionNumbers = new long();
        int level = Global.INT32(slotInfo["tileLevel"]);
        // Tile type 51 reads the npc table only when unowned and never warns when owned; other
        // tiles read the wild table, both keyed by "l" plus level, such as l3.
        if (tileType == 51) {
            if (tileUserId == 0) {
                defenceSoldiersVersionNumbers = Global.INT64(gameData["npcpowerlevels"]["l" + level]);
            } else {
                return false;
            }
        } else {
            defenceSoldiersVersionNumbers = Global.INT64(gameData["wildpowerlevels"]["l" + level]);
        }

        int aggressingSoldiersVersionNumbers = 0;
        int i = new int();
        Barracks.TroopInfo trp = null;
        int attackNum = 0;
		for (i = 0; i<troopList.length;++i) {
			trp = troopList[i] as Barracks.TroopInfo;
			// Entries that are not TroopInfo are skipped.
			if (trp == null) {
				continue;}
			attackNum = GDS_Troop.instance().GetAttributeFromAttrType("u",trp.typeId,6);
			// For example, 100 troops with attribute 6 value 5 and 40 with value 10 sum to 900,
			// which warns against a defence value of 1000.
			aggressingSoldiersVersionNumbers +=  trp.selectNum*attackNum;}
        return aggressingSoldiersVersionNumbers < defenceSoldiersVersionNumbers;
    }

    //当前列表
    public virtual UnityScript.Lang.Array getMoveMentList(int cityId)
    {
        // Only active marches of the given city are kept, and march type 10 is always excluded.
        return March.instance().getMarchListByFilter(new Callback((args) => {
            MarchVO mvo = (MarchVO)args[0];
            if ( mvo.marchType == 10 ) {
                return false;
            }
            if ( mvo.isActive == true && mvo.cityId == cityId ) {
                return true;
            }
            return false;
        }));
    }

    //召回一个行军队列
    public virtual void recall(int marchId, int type, int cityId, Boo.Lang.ICallable callback)
    {
        UnityScript.Lang.Array param = new UnityScript.Lang.Array();
        param.Add(cityId);
        param.Add(marchId);
        Boo.Lang.ICallable okFunction = new Callback((args) => {
            HashObject result = args[0] as HashObject;
            long startTime = new long();
            long seconds = GameMain.instance().getSyncTime();
            HashObject march = seed["outgoing_marches"]["c" + cityId]["m" + marchId];
            if (result != null)
            {
                march["marchStatus"].Value = 8;
                // The return leg keeps its length but restarts now: destination 1000, return 1300
                // and now 1100 give return 1400, destination 1100 and march time 800.
                startTime = Global.INT64(march["returnUnixTime"]) - Global.INT64(march["destinationUnixTime"]);
                march["returnUnixTime"].Value = seconds + startTime;
                march["destinationUnixTime"].Value = seconds;
                march["marchUnixTime"].Value = seconds - startTime;
                March.instance().addSeedMarchObj2Mgr(cityId, march);
                UpdateSeed.instance().update_march(result["updateMarch"]);
                UpdateSeed.instance().update_seed(result["updateSeed"]);
            }
            // The caller's callback runs even when result is null.
            if (callback != null) callback.Call(new object[]{ result });
            return null;
        });
        UnityNet.reqUndefend(param, okFunction, null);
    }
    public virtual void viewMarch(int marchId, Boo.Lang.ICallable okFunction) {
        UnityScript.Lang.Array param = new UnityScript.Lang.Array();
        param.Add(marchId);
        UnityNet.reqFetchMarch(param, okFunction, null);
    }
}
