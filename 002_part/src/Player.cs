/*
 * Keeps one player record per game run. getInstance creates it and registers a restart callback
 * that clears it. init stores the seed and copies its "player" entry into a PlayerVO, which
 * playerVO returns.
 */
using System;
using UnityEngine;
using fortress;

[System.Serializable]
public class Player {
    [NonSerialized]
    private static Player _instance = null;
    private Player() { }
    public static Player getInstance() {
        if(_instance == null) {
            _instance = new Player();
            // On restart the instance is dropped, so the next getInstance returns a fresh object
            // that needs init again.
            GameMain.instance().resgisterRestartFunc(new DelegateCallable(delegate() { _instance = null; return null as Player; }));
        }
        return _instance;
    }
    
    protected HashObject seed;
    public virtual void init(HashObject seed) {
        this.seed = seed;
        syncPlayerVO();
    }
    
    protected PlayerVO _playerVO;
    public virtual void syncPlayerVO() {
        if(_playerVO == null) _playerVO = new PlayerVO();
        playerVO.mergeDataFrom(seed["player"]);
    }
    public virtual PlayerVO playerVO { get { return _playerVO; } }
}

[System.Serializable]
public class PlayerVO : BaseVO {
    public string name;
    public int sex;
    public string prefix;
    public string avatarurl;
    public int avatarId;
    public int gems;
    public long might;
    /// <summary>
    /// Level has no field of its own and returns title.
    /// </summary>
    public virtual int level { get { return title; } }
    public int title;
    /// <summary>
    /// Only name, sex, prefix and title are read from the source, and the other fields keep their
    /// values.
    /// </summary>
    public override void mergeDataFrom(object src) {
        base.mergeDataFrom(src);
        name = getString("name");
        sex = getInt("sex");
        prefix = getString("prefix");
        title = getInt("title");
    }
}
