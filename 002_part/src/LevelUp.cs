/*
 * LevelUp detects when the player's level has risen past the highest claimed level-up quest,
 * claims those quests through the network and fills the unlock and reward lists that the level-up
 * menu reads. It is a lazily built singleton, and a registered restart callback drops it. init
 * must hand it the seed before anything else. init2 then builds a level-to-quest table from the
 * quest list and works out currentLevel from the quests the seed marks as done. check finds the
 * first unclaimed level and calls claim. On success, claim records the quest, updates the seed and
 * calls open, which rebuilds unlockArray and rewardArray and pushes the menu. While that menu is
 * open, menuOpened makes check do nothing.
 */
using System;
using System.Collections;
using UnityEngine;
using fortress;

/// <summary>
/// Holds level-up state plus the nested UnlockItem and Reward records used by the menu; the
/// instance itself is shared through instance().
/// </summary>
[Serializable]
public class LevelUp
{
    [NonSerialized]
    private static LevelUp singleton;
    /// <summary>
    /// Seed given to init; read for "quests", "xp" and "items" and written back after claims, so
    /// init must run before init2, check or claim.
    /// </summary>
    private HashObject seed;
    /// <summary>
    /// Set by PopupCallback and cleared by CloseMenu; while true, check skips syncing and claiming.
    /// </summary>
    private bool menuOpened;
    /// <summary>
    /// Maps a level string to the things unlocked at that level; each inner key's first letter (b,
    /// t or f) picks how open labels it, and its number is the id used in string keys and texture
    /// names.
    /// </summary>
    public Hashtable unlock;
    /// <summary>
    /// Highest level whose level-up quest the seed marks as 1, or 1 when none are marked; claim
    /// callbacks raise it.
    /// </summary>
    private int currentLevel;
    /// <summary>
    /// Maps Global.ap plus a level to a hash holding "qid"; null means init2 must rebuild it, which
    /// reInit forces.
    /// </summary>
    private HashObject objLevel;
    /// <summary>
    /// Largest level found by init2; it starts at 0 and is never lowered, including across reInit.
    /// </summary>
    private int MAX_LEVEL;
    private HashObject questlist;
    /// <summary>
    /// Filled by open with UnlockItem entries for the level shown; GetUnlockItems returns this same
    /// array.
    /// </summary>
    private UnityScript.Lang.Array unlockArray;
    /// <summary>
    /// Filled by setRewards with Reward entries; GetRewards returns this same array.
    /// </summary>
    private UnityScript.Lang.Array rewardArray;

    public LevelUp()
    {
        // Level 2, for example, unlocks two units (ids 6 and 5) and the building with id 13;
        // levels 9 to 11 and others without a key unlock nothing, so canUnlockAt returns false for
        // them.
        unlock = new Boo.Lang.Hash
        {
            {
                "2",
                new Boo.Lang.Hash
                {
                    {
                        "t-supplytruck",
                        6
                    },
                    {
                        "t-infantry",
                        5
                    },
                    {
                        "b-barracks",
                        13
                    }
                }
            },
            {
                "3",
                new Boo.Lang.Hash
                {
                    {
                        "b-embassy",
                        8
                    },
                    {
                        "b-aircontrol",
                        15
                    },
                    {
                        "b-rallypoint",
                        12
                    }
                }
            },
            {
                "4",
                new Boo.Lang.Hash
                {
                    {
                        "t-suplycarts",
                        9
                    },
                    {
                        "t-cavalry",
                        8
                    },
                    {
                        "b-factory",
                        16
                    },
                    {
                        "b-perimeter",
                        19
                    },
                    {
                        "b-supplybunker",
                        9
                    },
                    {
                        "b-satellitestation",
                        14
                    }
                }
            },
            {
                "5",
                new Boo.Lang.Hash
                {
                    {
                        "t-swordman",
                        7
                    },
                    {
                        "b-tankdepot",
                        17
                    },
                    {
                        "b-reliefstation",
                        18
                    }
                }
            },
            {
                "6",
                new Boo.Lang.Hash
                {
                    {
                        "t-ballistae",
                        11
                    },
                    {
                        "f-defensiveTrebuchet",
                        52
                    }
                }
            },
            {
                "7",
                new Boo.Lang.Hash
                {
                    {
                        "f-trap",
                        53
                    },
                    {
                        "f-calrops",
                        54
                    },
                    {
                        "b-roundtower",
                        20
                    }
                }
            },
            {
                "8",
                new Boo.Lang.Hash
                {
                    {
                        "t-supplywagon",
                        2
                    },
                    {
                        "f-Wall-mountedCroosbows",
                        55
                    }
                }
            },
            {
                "12",
                new Boo.Lang.Hash
                {
                    {
                        "t-heavycavalry",
                        13
                    }
                }
            },
            {
                "16",
                new Boo.Lang.Hash
                {
                    {
                        "t-batteringrams",
                        10
                    }
                }
            },
            {
                "20",
                new Boo.Lang.Hash
                {
                    {
                        "t-catapults",
                        12
                    }
                }
            }
        };
        unlockArray = new UnityScript.Lang.Array();
        rewardArray = new UnityScript.Lang.Array();
    }

    /// <summary>
    /// Creates the instance on first use; the restart callback clears singleton, so the next call
    /// after a restart builds a fresh object with empty state and init must be called again.
    /// </summary>
    public static LevelUp instance()
    {
        if (singleton == null)
        {
            singleton = new LevelUp();
            GameMain.instance().resgisterRestartFunc(new CallableFunc(args =>
            {
                LevelUp result = null;
                singleton = null;
                return result;
            }));
        }

        return singleton;
    }

    public virtual void init(HashObject sd)
    {
        seed = sd;
    }

    /// <summary>
    /// Only clears objLevel; the next init2 or open rebuilds it from the quest list and seed.
    /// </summary>
    public virtual void reInit()
    {
        objLevel = null;
    }

    /// <summary>
    /// Does work only while objLevel is null, so repeated calls are cheap until reInit.
    /// </summary>
    public virtual void init2()
    {
        if (objLevel == null)
        {
            questlist = Datas.instance().questlist();
            currentLevel = 1;
            objLevel = new HashObject();
            UnityScript.Lang.Array questIds = _Global.GetObjectKeys(questlist);
            int i = 0;
            while (i < questIds.length)
            {
                int questLevel;
                int level;
                int objectiveType;
                int rewardTitle;
                // Element 2 of the objective is the quest's level; a missing value becomes 0,
                // which the filter below rejects.
                if (questlist[Convert.ToString(questIds[i])]["objective"][Global.ap + 2] != null)
                {
                    questLevel = Global.INT32(questlist[Convert.ToString(questIds[i])]["objective"][Global.ap + 2]);
                }
                else
                {
                    questLevel = 0;
                }

                level = questLevel;
                objectiveType = Global.INT32(questlist[Convert.ToString(questIds[i])]["objective"][Global.ap + 0]);
                rewardTitle = Global.INT32(questlist[Convert.ToString(questIds[i])]["reward"][Global.ap + 3][Global.ap + 2]);
                // Only quests with a positive level, objective type 999 and a positive value at
                // reward[3][2] count as level-up quests.
                if (level > 0 && objectiveType == 999 && rewardTitle > 0)
                {
                    // For example, quests for levels 2, 3 and 4 with only 2 and 3 marked 1 in the
                    // seed leave currentLevel at 3.
                    if (seed["quests"][Convert.ToString(questIds[i])] != null)
                    {
                        if (Global.INT32(seed["quests"][Convert.ToString(questIds[i])]) == 1)
                        {
                            currentLevel = Mathf.Max(level, currentLevel);
                        }
                    }

                    // If two qualifying quests share a level, the later key in the quest list
                    // overwrites the earlier one.
                    objLevel[Global.ap + level] = new HashObject(new Boo.Lang.Hash
                    {
                        {
                            "qid",
                            questIds[i]
                        }
                    });
                    MAX_LEVEL = Mathf.Max(MAX_LEVEL, level);
                }

                i++;
            }
        }
    }

    public virtual void check()
    {
        check(true);
    }

    /// <summary>
    /// Syncs the player, then claims levels between currentLevel and the seed's xp level.
    /// </summary>
    public virtual void check(bool openMenu)
    {
        init2();
        int playerLevel = Global.INT32(seed["xp"]["lvl"]);
        if (!menuOpened)
        {
            Player.getInstance().syncPlayerVO();
            if (playerLevel > currentLevel)
            {
                // Stops at the first level that has a level-up quest not yet marked 1 under "q"
                // plus 11000 plus the level. For example, with currentLevel 3, player level 6,
                // level 4 done and level 5 not, i stops at 5 and claim(4, 5) runs. If every level
                // passes, i ends at player level plus one.
                int fromLevel = currentLevel + 1;
                int i = fromLevel;
                while (i <= playerLevel)
                {
                    string levelKey = Global.ap + i;
                    if (objLevel[levelKey] != null && (seed["quests"]["q" + (11000 + i)] == null || seed["quests"]["q" + (11000 + i)] != null && Global.INT32(seed["quests"]["q" + (11000 + i)]) != 1))
                    {
                        break;
                    }

                    i++;
                }

                // Runs once per detected level gain, before any claim request is sent.
                SingletonMonoBehaviour<fortress.Map.KingdomGateLogic>.Instance.UpdateBuildingState();
                claim(fromLevel, i);
            }
        }
    }

    /// <summary>
    /// Claims the first level-up quest found from fromLevel to toLevel and returns false in both
    /// branches; the outcome arrives only through the callbacks.
    /// </summary>
    public virtual bool claim(int fromLevel, int toLevel)
    {
        Quests quests = Quests.instance();
        int _i = 0;
        int i = fromLevel;
        int lastLevel = toLevel;
        int level;
        // Skips levels without a quest entry. The quest number is the qid after its first
        // character, so "q11004" gives 11004, and i becomes the level it belongs to.
        for (level = i; level <= lastLevel; level++)
        {
            if (objLevel[Global.ap + level] == null)
            {
                continue;
            }

            if (objLevel[Global.ap + level]["qid"] != null)
            {
                i = level;
                _i = Global.INT32((objLevel[Global.ap + level]["qid"].Value as string).Substring(1));
                break;
            }
        }

        int result;
        // With no quest in range, no request is sent.
        if (_i == 0)
        {
            result = 0;
        }
        else
        {
            // Request parameters are the current city id twice, then the quest number.
            UnityScript.Lang.Array requestParams = new UnityScript.Lang.Array();
            requestParams.Add(GameMain.instance().getCurCityId());
            requestParams.Add(GameMain.instance().getCurCityId());
            requestParams.Add(_i);
            // Gives the rewards, marks the quest as 1 in the seed, moves currentLevel to the
            // claimed level and opens the menu for it. Unlike the error path, success does not go
            // on to the next level.
            Boo.Lang.ICallable onSuccess = new CallableFunc(args =>
            {
                HashObject response = (HashObject)args[0];
                quests.giveRewards(_i);
                // Quests 8003 and 8004 each lower three item counts in the seed by one.
                if (Global.INT32(_i) == 8003)
                {
                    seed["items"]["i1101"].Value = new HashObject(Global.INT32(seed["items"]["i1101"]) - 1);
                    seed["items"]["i1102"].Value = new HashObject(Global.INT32(seed["items"]["i1102"]) - 1);
                    seed["items"]["i1103"].Value = Global.INT32(seed["items"]["i1103"]) - 1;
                }
                else if (Global.INT32(_i) == 8004)
                {
                    seed["items"]["i1103"].Value = new HashObject(Global.INT32(seed["items"]["i1103"]) - 1);
                    seed["items"]["i1104"].Value = new HashObject(Global.INT32(seed["items"]["i1104"]) - 1);
                    seed["items"]["i1105"].Value = new HashObject(Global.INT32(seed["items"]["i1105"]) - 1);
                }

                // Marking the quest before updateQuestData lets the quest data see it as done.
                seed["quests"]["q" + _i] = new HashObject(1);
                quests.updateQuestData();
                currentLevel = i;
                open(currentLevel);
                // Applies a seed update only when the response carries one.
                if (response["updateSeed"] != null)
                {
                    UpdateSeed.instance().update_seed(response["updateSeed"]);
                }

                GameMain.instance().CheckAndOpenRaterAlert(response["rateActive"]);
                if (MenuMgr.getInstance().MainChrom != null)
                {
                    MenuMgr.getInstance().MainChrom.UpdatePVEIcon();
                }

                return null;
            });
            // args[1] holds the error code.
            Boo.Lang.ICallable onError = new CallableFunc(args =>
            {
                string errorCode = (string)args[1];
                // Error "1701" on a quest not yet marked 1 marks it done locally; rewards are
                // given only when currentLevel is still below the level, so repeats do not grant
                // them twice.
                if (errorCode == "1701" && (seed["quests"]["q" + _i] == null || Global.INT32(seed["quests"]["q" + _i]) != 1))
                {
                    if (seed["quests"]["q" + _i] == null)
                    {
                        seed["quests"]["q" + _i] = new HashObject(1);
                    }
                    else
                    {
                        seed["quests"]["q" + _i].Value = 1;
                    }

                    if (currentLevel < i)
                    {
                        currentLevel = i;
                        quests.giveRewards(_i);
                    }
                }

                // After any error, claiming continues from the next level. For example, a failed
                // claim at level 4 with lastLevel 5 calls claim(5, 5).
                if (i + 1 <= lastLevel)
                {
                    ClaimNext(i + 1, lastLevel);
                }

                return null;
            });
            UnityNet.reqClaimLevelUp(requestParams, onSuccess, onError);
            result = 0;
        }

        return result != 0;
    }

    private void ClaimNext(int from, int to)
    {
        claim(from, to);
    }

    /// <summary>
    /// Scans from currentLevel up to MAX_LEVEL and keeps the highest level whose entry's "xp" is at
    /// most xp; the result is never below currentLevel.
    /// </summary>
    public virtual int getLevel(int xp)
    {
        int result = currentLevel;
        int i = currentLevel;
        while (i <= MAX_LEVEL)
        {
            if (objLevel[Global.ap + i] != null && xp >= Global.INT32(objLevel[Global.ap + i]["xp"]))
            {
                result = i;
            }

            i++;
        }

        return result;
    }

    /// <summary>
    /// Builds objLevel if needed, fills rewards and unlocks for the level, then pushes the menu and
    /// notifies the other systems.
    /// </summary>
    public virtual void open(int level)
    {
        if (objLevel == null)
        {
            init2();
        }

        int shownLevel;
        if (level != 0 || level == 0)
        {
            shownLevel = level;
        }
        else
        {
            shownLevel = currentLevel;
        }

        // Levels without a quest leave rewardArray holding its previous contents.
        if (objLevel[Global.ap + shownLevel] != null)
        {
            setRewards((objLevel[Global.ap + shownLevel]["qid"].Value as string).Substring(1));
        }

        int nextUnlockLevel = getNextUnlockLevel(shownLevel);
        unlockArray.Clear();
        // Keys come from the unlock table for the level, looked up by its plain string form.
        UnityScript.Lang.Array objectKeys = _Global.GetObjectKeys(unlock[string.Empty + shownLevel]);
        Hashtable levelUnlocks = unlock[string.Empty + shownLevel] as Hashtable;
        Datas datas = Datas.instance();
        int i = 0;
        while (i < objectKeys.length)
        {
            string unlockKey = Convert.ToString(objectKeys[i]);
            UnlockItem unlockItem = new UnlockItem();
            // For example, "b-barracks" with id 13 gives the name key "buildingName.b13", the
            // texture "bi_13" and type 11. Units use type 12 with "ui_" textures, and every other
            // key is treated as a fort, also type 12 with a "ui_" texture.
            if (unlockKey.Substring(0, 1) == "b")
            {
                unlockItem.name = Data.getArString("buildingName." + "b" + levelUnlocks[unlockKey]);
                unlockItem.texturePath = "bi_" + levelUnlocks[unlockKey];
                unlockItem.description = Data.getArString("buildingDescShort.b" + levelUnlocks[unlockKey]);
                unlockItem.type = 11;
            }
            else if (unlockKey.Substring(0, 1) == "t")
            {
                unlockItem.name = Data.getArString("unitName." + "u" + levelUnlocks[unlockKey]);
                unlockItem.texturePath = "ui_" + levelUnlocks[unlockKey];
                unlockItem.type = 12;
                unlockItem.description = Data.getArString("unitDesc.u" + levelUnlocks[unlockKey]);
            }
            else
            {
                unlockItem.name = Data.getArString("fortName." + "f" + levelUnlocks[unlockKey]);
                unlockItem.texturePath = "ui_" + levelUnlocks[unlockKey];
                unlockItem.type = 12;
                unlockItem.description = Data.getArString("fortDesc.f" + levelUnlocks[unlockKey]);
            }

            unlockArray.Push(unlockItem);
            i++;
        }

        Boo.Lang.Hash menuParams = new Boo.Lang.Hash();
        menuParams.Add("level", level);
        // The menu calls PopupCallback, which sets menuOpened and so blocks check until CloseMenu.
        MenuMgr.instance.PushUnnecessaryMenu("LevelupMenu", menuParams, "trans_pop", new Action(PopupCallback));
        CityQueue.instance().CheckNewCtiyRequirement();
        MenuMgr.getInstance().sendNotification("level_up", null);
        // Quest animation stops once the level reaches the main chrome's limit.
        if (level >= MainChrom.LEVEL_LIMIT_QUEST_ANIMATION)
        {
            MenuMgr.getInstance().MainChrom.StopQuestAnimation();
        }
    }

    /// <summary>
    /// Runs when the level-up menu is pushed; see menuOpened.
    /// </summary>
    public virtual void PopupCallback()
    {
        menuOpened = true;
    }

    /// <summary>
    /// Takes the quest number without its prefix; "11004" becomes "q11004" before lookup.
    /// </summary>
    public virtual void setRewards(string questid)
    {
        questid = "q" + questid;
        rewardArray.Clear();
        Datas datas = Datas.instance();
        HashObject hashObject = questlist[questid]["reward"][Global.ap + 0];
        Reward reward = null;
        // Checks resource slots 0 to 4 of reward[0]. A slot is added only when it has a value, its
        // localized name is non-empty and its quantity is positive.
        for (int i = 0; i <= 4; i++)
        {
            if (hashObject[Global.ap + i] != null && !string.IsNullOrEmpty(Data.getArString(string.Format("ResourceName.{0}{1}", Global.ap, i))))
            {
                reward = new Reward();
                reward.name = Data.getArString(string.Format("ResourceName.{0}{1}", Global.ap, i));
                reward.texturePath = "icon_rec" + i;
                reward.type = 8;
                reward.quant = Global.INT32(hashObject[Global.ap + i]);
                if (reward.quant > 0)
                {
                    rewardArray.Push(reward);
                }
            }
        }

        // Each entry of reward[2] holds an item id at index 0 and a quantity at index 1; entries
        // that convert to false are skipped.
        UnityScript.Lang.Array rewardItems = (object[])Global.GetObjectValues(questlist[questid]["reward"][Global.ap + 2]);
        for (int i = 0; i < rewardItems.length; i++)
        {
            if (Boo.Lang.Runtime.RuntimeServices.ToBool(rewardItems[i]))
            {
                reward = new Reward();
                reward.id = Global.INT32((rewardItems[i] as HashObject)[Global.ap + 0].Value);
                string itemKey = "i" + (rewardItems[i] as HashObject)[Global.ap + 0].Value;
                reward.name = Data.getArString("itemName." + itemKey);
                reward.quant = Global.INT32((rewardItems[i] as HashObject)[Global.ap + 1]);
                // Ids from 30001 to 30100 are level chests, whose name and image come from the
                // chest's level rather than the item name key.
                if (reward.id > 30000 && reward.id <= 30100)
                {
                    reward.name = Data.getArString("Common.LevelChestName", (KArray)new int[]
                    {
                        SELSAREN.DataTable.MystryChestControl.Instance.GetLevelOfChest(reward.id)
                    });
                    reward.texturePath = SELSAREN.DataTable.MystryChestControl.Instance.GetLevelChestImage(reward.id);
                }
                else
                {
                    reward.name = Data.getArString("itemName." + itemKey);
                    reward.texturePath = itemKey;
                }

                reward.type = 7;
                if (reward.quant > 0)
                {
                    rewardArray.Push(reward);
                }
            }
        }
    }

    /// <summary>
    /// True when the unlock table has an entry for the level, as for levels 2 to 8, 12, 16 and 20.
    /// </summary>
    public virtual bool canUnlockAt(int currentLevel)
    {
        return Boo.Lang.Runtime.RuntimeServices.ToBool(unlock[string.Empty + currentLevel]);
    }

    /// <summary>
    /// The next unlock level is always the given level plus one, whether or not that level unlocks
    /// anything.
    /// </summary>
    public virtual int getNextUnlockLevel(int currentLevel)
    {
        return currentLevel + 1;
    }

    /// <summary>
    /// Returns the live array, which the next open clears and refills.
    /// </summary>
    public virtual UnityScript.Lang.Array GetUnlockItems()
    {
        return unlockArray;
    }

    /// <summary>
    /// Returns the live array, which the next setRewards clears and refills.
    /// </summary>
    public virtual UnityScript.Lang.Array GetRewards()
    {
        return rewardArray;
    }

    /// <summary>
    /// Lets check claim again once the menu has closed.
    /// </summary>
    public virtual void CloseMenu()
    {
        menuOpened = false;
    }

    /// <summary>
    /// Menu entry built by open; type 11 marks a building and type 12 a unit or fort.
    /// </summary>
    [Serializable]
    public class UnlockItem
    {
        public string name;
        public string description;
        public string texturePath;
        public int type;
    }

    /// <summary>
    /// Menu entry built by setRewards; type 8 marks a resource and type 7 an item, and id is set
    /// only for items.
    /// </summary>
    [Serializable]
    public class Reward
    {
        public string name;
        public string texturePath;
        public int quant;
        public int type;
        public int id;
    }

    /// <summary>
    /// Wraps a lambda as a Boo ICallable so it can serve as the restart hook and as the network
    /// success and error callbacks.
    /// </summary>
    private sealed class CallableFunc : Boo.Lang.ICallable
    {
        private readonly Func<object[], object> body;

        public CallableFunc(Func<object[], object> body)
        {
            this.body = body;
        }

        public object Call(object[] args)
        {
            return body(args);
        }
    }
}
