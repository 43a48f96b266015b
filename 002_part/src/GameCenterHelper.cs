/*
 * Connects the game to platform leaderboards and achievements and handles account binding and
 * switching. On iOS the Social API and native calls run only after gameCenterEnable is set, which
 * SyncGameCenter does; the Android branches check no flag and go through NativeCaller. Achievement
 * status is also reported to the server through UnityNet.SyncArchiveMentStatus, and binding or
 * switching accounts updates Datas and may restart the game.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang;
using fortress;
using System;

public static class GameCenterHelper
{
    public static void SetEnable(bool val)
    {
        gameCenterEnable = val;
    }

    public static void Authenticate()
    {
        // Only on iOS; on other platforms nothing happens.
        if (RuntimePlatform.IPhonePlayer == Application.platform)
        {
            NativeCaller.getInstance().AuthehticatLocalUser();
        }
    }

    public static void ReportAchievementProgress(string id, double progress, ICallable callback)
    {
        // On iOS the report goes through CheckAndSubmitArchievement, which skips completed
        // achievements. On Android the achievement is unlocked natively and reported to the server
        // as "1" at once, without waiting for a result.
        if (RuntimePlatform.IPhonePlayer == Application.platform && gameCenterEnable == true)
        {
            Global.Log("------------start check archievement");
            CheckAndSubmitArchievement(id, progress);
        }
        else if (RuntimePlatform.Android == Application.platform)
        {
            Debug.Log("========Enter ReportAchievementProgress:");
            Debug.Log(id);
            NativeCaller.getInstance().UnlockAchievement(id);
            UnityNet.SyncArchiveMentStatus(id, "1");
        }
    }

    public static void ShowLeaderboardUI()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer && gameCenterEnable == true)
        {
            var devInfo = Datas.instance().getDeviceInfo();

            if (devInfo != null)
            {
                // Devices that pass IsSupportGameCenterV6 use the native leaderboard view, others
                // Unity's Social UI; with no device info nothing is shown.
                if(devInfo.IsSupportGameCenterV6())
                {
                     NativeCaller.getInstance().ShowGameCenterLeaderboards();
                }
                else
                {
                    Social.ShowLeaderboardUI();
                }
            }

        }
    }

    public static void ShowAchievementsUI()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer && gameCenterEnable == true)
        {
            Social.ShowAchievementsUI();
        }
    }
    
    public static void ReportScore(long score, string boardId, ICallable callback)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer && gameCenterEnable == true)
        {
            // The success flag passed to the delegate is ignored.
            Social.ReportScore(score, boardId, delegate(bool success) { });
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            Debug.Log("========Enter ReportScore:");
            Debug.Log(boardId);
            NativeCaller.getInstance().SubmitScore(boardId, score);
            

        }
    }

    /// <summary>
    /// The check is asynchronous: achievements load first, and progress is reported only if the id
    /// is not found or not completed. The report's outcome is then sent to the server as "1" or
    /// "0".
    /// </summary>
    public static bool CheckAndSubmitArchievement(string id, double progress)
    {
        bool ret = false;

        if (Application.platform == RuntimePlatform.IPhonePlayer && gameCenterEnable == true)
        {
            UnityEngine.Social.LoadAchievements(delegate(UnityEngine.SocialPlatforms.IAchievement[] archievements)
            {
                bool isComp = false;
                foreach (var achiv in archievements)
                {
                    if (achiv.id == id)
                    {
                        isComp = achiv.completed;
                        break;
                    }
                }

                if (!isComp)
                {
                    Global.Log("------------archievement return false");
					Social.ReportProgress(id, progress, delegate(bool success)
					{
                        int status = success ? 1 : 0;
                        UnityNet.SyncArchiveMentStatus(id, status + string.Empty);
                    });
                    
                }
            });
        }

        return ret;
    }

    static public void SyncGameCenter()
    {
         // Turns reporting on before reading the seed, so the reports below pass the iOS check.
         // Each unfinished achievement id is reported with progress 100.
         SetEnable(true);
        HashObject seedData = GameMain.instance().getSeed();

        if (seedData == null)
            return;

        if (seedData["gameCenter"] != null && seedData["gameCenter"]["unfinishedArchives"]!=null)
        {
            Hashtable table = seedData["gameCenter"]["unfinishedArchives"].Table;
            // Entries are read under keys built from Global.ap followed by the index 0 to Count -
            // 1, and each entry's Value is taken as the achievement id.
            for (int i = 0; i < table.Count; i++)
            {
                var temp = table[Global.ap+i];
                HashObject obj = temp as HashObject;
                var id = obj.Value as string;

                ReportAchievementProgress(id, 100, null);
            }
        }
    }
    
    static public void SyncGameCenterLeaderBoard()
    {
        if ((Application.platform == RuntimePlatform.IPhonePlayer && gameCenterEnable == true)
			|| Application.platform == RuntimePlatform.Android)
        {  
            ICallable callback = new ResultCallable(result => {
                // Only the presence of ok is checked, not its value. Each key of gc_leaderboard is
                // a board id, and its value is the score reported to that board.
                if(result["ok"] != null)
                {
                    //遍历对象
                    var keys = _Global.GetObjectKeys(result["gc_leaderboard"]);
                    Global.Log("---------------leaderboard count:" + keys.length);
                    for(var i = 0; i < keys.length; i++)
                    {
                        String boardId = keys[i] + string.Empty;
                        var score = Global.INT64(result["gc_leaderboard"][boardId]);
                        String log = string.Format("-------------score:{0},boardId:{1}", score,boardId);
                        Global.Log(log);
                        ReportScore(score, boardId, null);
                    }
                }
			});
            UnityNet.reqGameCenterLeaderBoardData(callback, null);
        }    
    }

    public static void bindGameCenterId(string playerId, string alias, ICallable callback)
    {

		// The bound id and alias are saved as soon as signup answers. If the server returns a
		// different tvuid, the game restarts to log in again; otherwise the returned server data,
		// world and race are saved and achievements resynced. Both branches pass false to
		// callback.
		ICallable bt = new ResultCallable(delegate(HashObject result)
		{
            //只代表绑定成功了
            Datas.instance().SetGameCenterPlayerId_Binded(playerId);
            Datas.instance().SetGameCenterAlias_Binded(alias);
			var newTvuid = Global.INT32(result["tvuid"]);

			//如果tvuid变了，需要重新登录
            if (newTvuid != Datas.instance().tvuid())
            {
                if (callback != null)
                    callback.Call(new object[] { false });
                GameMain.instance().restartGame();
			}
			else
			{
				var HashObject1 = result["worldid"];
                // The world id is the first element of the worldid entry.
                var worldId = Global.INT32(HashObject1[Global.ap + 0]);
                var raceId = Global.INT32(result["race"]);
                Datas datas = Datas.instance();
                datas.SaveServerDataForClient(result);
                datas.setTvuid(newTvuid);
                datas.setWorldid(worldId);
                datas.setRaceId(raceId);

                SyncGameCenter();
				if (callback != null)
                    callback.Call(new object[] { false });
			}
		});
        
        UnityNet.signup(Datas.instance().worldid(), bt, null, false, playerId, alias);
    }

    public static void switchGuestAccount(ICallable callback)
    {
        // Local user data is cleared and callback runs before the restart.
        Datas.instance().clearClientUserData();
        if (callback != null)
            callback.Call(new object[] { false });

        GameMain.instance().restartGame();
    }

    public static void switchGameCenterAccount(string playerId, string alias, ICallable callback)
    {
        // Clears local data, then stores the id and alias both as current and as bound values
        // before callback runs and the game restarts.
        Datas.instance().clearClientUserData();
        Datas.instance().SetGameCenterPlayerId(playerId);
        Datas.instance().SetGameCenterAlias(alias);
        Datas.instance().SetGameCenterPlayerId_Binded(playerId);
        Datas.instance().SetGameCenterAlias_Binded(alias);
        
        if (callback != null)
            callback.Call(new object[] { false });

        GameMain.instance().restartGame();
    }

    /// <summary>
    /// Off until SetEnable or SyncGameCenter turns it on; only the iOS branches read it.
    /// </summary>
    [NonSerialized]
    private static bool gameCenterEnable = false;
}
