/*
 * Lazily created singleton that keeps the merge status and start time from seed data and passes
 * network calls to an IWorldMergeNet found by type name through reflection. UpdateSeed sets the
 * status and start time; ForceRedirect and GetFormattedTimeLeft read them. OpenWorldMergeMenu
 * requests merge info and, in the callback, may push the player-info world list before pushing the
 * merge menu with RealWorldMergeData built from the reply.
 */
namespace fortress.WorldMerge
{
    using System;

    public class WorldMergeMan
    {
        static WorldMergeMan instance;
        IWorldMergeNet worldMergeNet;
        WorldMergeStatus status;
        long timeToMerge;
        private bool showButtonGfx = true;

        private WorldMergeMan()
        {
            // When the type cannot be found, worldMergeNet stays null, so UpdateSourceWorld,
            // JumpToWorld and OpenWorldMergeMenu all depend on this lookup succeeding.
            Type type = Global.GetType("Assembly-UnityScript.WorldMergeNetJSImpl");
            if (type != null)
            {
                object obj = Activator.CreateInstance(type);
                if (obj != null)
                {
                    worldMergeNet = (IWorldMergeNet)obj;
                }
            }
        }

        public static WorldMergeMan GetInstance()
        {
            if (instance == null)
            {
                instance = new WorldMergeMan();
            }

            return instance;
        }

        public void UpdateSourceWorld(int targetWorldId, int sourceWorldId, System.Action<HashObject> callback)
        {
            worldMergeNet.UpdateSourceWorld(targetWorldId, sourceWorldId, callback);
        }

        public void JumpToWorld(int worldId)
        {
            worldMergeNet.JumpToWorld(worldId);
        }

        public bool ShowButtonGfx
        {
            get { return showButtonGfx; }
            set { showButtonGfx = value; }
        }

        public void UpdateSeed(HashObject dataInSeed)
        {
            // Seed data that is missing or has no status sets the status to Close; a missing
            // starttime leaves the previous timeToMerge in place.
            if (dataInSeed != null && dataInSeed["status"] != null)
            {
                int mergeStatus = Global.INT32(dataInSeed["status"]);
                status = (WorldMergeStatus)mergeStatus;

                if (dataInSeed["starttime"] != null)
                {
                    timeToMerge = Global.INT64(dataInSeed["starttime"]);
                }
            }
            else
            {
                status = WorldMergeStatus.Close;
            }
        }

        public bool ForceRedirect
        {
            get
            {
                return (status == WorldMergeStatus.AfterMerge);
            }
        }

        public WorldMergeStatus Status
        {
            get
            {
                return status;
            }
        }

        public void OpenWorldMergeMenu(bool pushWorldList)
        {

            worldMergeNet.RequestInfo((HashObject result) =>
            {
                // In the after-merge state, when the caller asks for it, the player-info menu is
                // pushed first with only the world list shown, and the merge pane is then pushed
                // on top of it.
                if (ForceRedirect && pushWorldList)
                {
                    // switch back to source world's player info menu
                    HashObject hashObj = new HashObject();
                    hashObj["showWorldListOnly"] = new HashObject(true);
                    MenuMgrCS.getInstance().PushMenu("PlayerInfo", hashObj);
                }

                RealWorldMergeData data = new RealWorldMergeData();
                data.Init(result);
                MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.WorldMergeMainMenu, data);
            });
        }

        public string GetFormattedTimeLeft()
        {
            long timeLeftInSecond = timeToMerge - GameMainCS.unixtime();

            // A start time already passed is clamped to 0, so the display never shows negative
            // time.
            if (timeLeftInSecond < 0)
            {
                timeLeftInSecond = 0;
            }

            return Global.timeFormatStrShort(timeLeftInSecond);
        }
    }
}
