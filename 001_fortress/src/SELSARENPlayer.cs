/*
 * Keeps the local player's profile as one lazily created shared instance. Clear drops it, so the
 * next CurrentPlayer access builds a fresh one with PVERank reset to -1. Setting Gems reports the
 * change to the GUI relative to the game seed's stored total.
 */
using fortress;
/// <summary>
/// 本地玩家数据，单例模式
/// </summary>
public class SELSARENPlayer
{
    private SELSARENPlayer()
    {
        PVERank = -1;
    }


    private static SELSARENPlayer _player = null;

    public static SELSARENPlayer CurrentPlayer
    {
        get
        {
            if (_player == null)
            {
                _player = new SELSARENPlayer();
            }
            return _player;
        }
    }

    public static void Clear()
    {
        _player = null;
    }


    public string Name { get; set; }

    public long Tvuid { get; set; }

    private int mGems;

    public int Gems
    {

        get
        {
            return this.mGems;
        }
        set
        {
            // Assignments are ignored while the game seed is null or empty. Otherwise the total is
            // reread from the seed, the difference is passed to ChangeGems, and the new value is
            // stored. For example, a seed total of 100 and a value of 120 passes 20.
            HashObject gameSeed = SingletonMonoBehaviour<GUICommon>.Instance.GetGameSeed();
            if (gameSeed != null && !gameSeed.IsEmpty){
                this.mGems = Global.INT32(gameSeed["player"]["totalGems"]);
                SingletonMonoBehaviour<GUICommon>.Instance.ChangeGems(value - this.mGems);
                this.mGems = value;
            } 
        }

    }

    public bool InTestWorld
    {
        get;
        set;
    }

	//强大度
    public long Might
    {
        get;
        set;
    }

    // 玩家称号
    public int Title
    {
        get;
        set;
    }

    // 注册时间
    public long DatejoinUnixTime
    {
        get;
        set;
    }

    // 停战截至时间
    public long TruceExpireUnixTime
    {
        get;
        set;
    }

    // 超时新手保护截至时间，在所有世界，超过该时间新手保护将失效
    public long BeginnerProtectionExpireUnixTime
    {
        get;
        set;
    }

    // 统计本世界玩家总登陆次数
    public int CntLogins
    {
        get;
        set;
    }
    
    // PVE排行/名次
    public int PVERank
    {
        get;
        set;
    }

}
