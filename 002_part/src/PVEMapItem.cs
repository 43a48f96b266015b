/*
 * Renders one PVE map as a list row: background, path line, level buttons, an optional alliance
 * boss level, key and lock widgets, a pulsing marker under the current level and an idle bird
 * animation. SetRowData binds a PVEMap, builds or reuses PVELevelItem clones of the `level`
 * template and ends in UpdateUI. UpdateData refreshes an already bound map and moves the key lock
 * between its states. Update runs each frame, choosing the marker animation from moveDrop and
 * advancing the bird timer. Init must run before SetRowData, because it allocates the `levels` and
 * `birdTextures` arrays that later calls read; Clear destroys the clones and empties both arrays.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

[Serializable]
public class PVEMapItem : ListItem
{
    public Label maplayout;

    public Label line;

    public Label drop;

    public Label bossAvata;

    public LvlAddition addition;

    public Label leveDesc;

    public PVEKeyBoard keyBoard;

    public PVEPeriodStatus periodStatus;

    public PVELock keyItem;

    public SimpleLabel mask;

    public PVEUnlock lockPage;

    public PVEPeriodReward rewardPage;

    public Button lockIcon;

    public Label lockLightBox;

    public Label lockDesc;

    public Label LockkeyIcon;

    public Label LockkeyDesc;

    public Label TitleBG;

    public Label Title;

    public PVEMap map;

    public PVEChapter curChapter;

    public PVELevelItem level;

    public Array levels;

    public PVELevelItem allianceBossLevel;

    /// <summary>
    /// True only once allianceBossLevel has been created and given data; Draw and Update check it
    /// before touching that item.
    /// </summary>
    private bool bossLoaded = false;

    /// <summary>
    /// Length of one half of the marker pulse; UpdateDrop cycles dtime over twice this value.
    /// </summary>
    private float shakeTime = 0f;

    protected double dtime;

    protected float initY;

    protected float tY;

    private int lvlCount = 0;

    /// <summary>
    /// Selects the marker animation in Update: 1 grows it through showDrop, -1 shrinks it through
    /// disapearDrop, and any other value pulses it through UpdateDrop. The grow and shrink methods
    /// set it back to 0 when they finish.
    /// </summary>
    public int moveDrop = 0;

    /// <summary>
    /// GUI alpha applied only while Draw paints the marker; the grow, shrink and pulse methods
    /// change it.
    /// </summary>
    private float dropAlpha = 0f;

    /// <summary>
    /// Reference size and position for the marker. showDrop stops once the width reaches it,
    /// UpdateDrop snaps back to it, and UpdateUI moves it onto the current level.
    /// </summary>
    private Rect baseRect;

    private Vector2 curPos;

    private Vector2 destPos;

    private float accX;

    private float accY;

    public Label birdLabel;

    /// <summary>
    /// Countdown to the next bird frame, refilled by 0.125 seconds per frame.
    /// </summary>
    private float time = 0;

    private int imgCount = 5;

    /// <summary>
    /// One-based index into birdTextures; the texture drawn is at curFrameIndex - 1.
    /// </summary>
    private int curFrameIndex = 1;

    /// <summary>
    /// Flap cycles left in the current bird flight.
    /// </summary>
    private int loopTimesBird = 1;

    private bool isPlaying = false;

    /// <summary>
    /// Seconds until the next bird flight; Update counts it down and starts the flight when it
    /// reaches zero.
    /// </summary>
    private float idleTimes = 0;

    private float birdAlpha = 0;

    public Array birdTextures;

    public float a = 200f;

    public float jumpInitV = -500f;

    private float jumpV;

    private float jumpTime = 0f;

    private float intervalTime = 0f;

    /// <summary>
    /// Marker rect captured in UpdateUI; playAnimation(false) restores the marker's y from it.
    /// </summary>
    private Rect dropPos;

    private bool bRebound = false;

    private bool isPlayAnimation;

    public virtual PVEMap GetMapdata()
    {
        return map;
    }

    public override void Init()
    {
        // SetRowData reads levels.length, so this allocation has to come first.
        levels = new Array();
        addition.Init();
        keyBoard.Init();
        periodStatus.Init();
        curPos = Vector2.zero;
        destPos = Vector2.zero;
        accX = 0;
        accY = 0;
        // Placeholder marker rect, kept until UpdateUI places it on a highlighted current level.
        baseRect = new Rect(0, 0, 140, 53.5f);
        moveDrop = 0;
        keyItem.parentMap = this;
        // A black square texture is loaded only if the mask has no background assigned.
        if (mask.mystyle.normal.background == null)
            mask.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/square_black");

        // The int overload of Random.Range excludes its upper bound, so a flight lasts 4 to 9
        // cycles; the float overload at the next line gives 1 to 30 seconds of idle time.
        loopTimesBird = UnityEngine.Random.Range(4, 10);
        idleTimes = UnityEngine.Random.Range(1f, 30f);
        time = 0;
        curFrameIndex = 1;
        isPlaying = false;
        birdLabel.rect.x = UnityEngine.Random.Range(0, 400);
        birdLabel.rect.y = UnityEngine.Random.Range(100, 600);
        keyItem.Init();
        birdTextures = new Array();
        // Loads four frames whose paths end in 1 to 4; op_Addition joins the string and the int.
        // Frame wrapping in playbirdAnim uses the smaller of imgCount (5) and this count (4).
        for (int i = 1; i <= 4; i++)
        {
            Texture texture = (Texture)Resources.Load(RuntimeServices.op_Addition("Textures/UI/PVE/pve_Bird", i));
            birdTextures.Add(texture);
        }

        bossLoaded = false;
    }

    public override void SetRowData(object data)
    {
        // Reset before the null check, so a failed bind also turns off boss drawing.
        bossLoaded = false;
        map = data as PVEMap;

        // Data that is not a PVEMap gives null here and the method stops. The previous level items
        // and textures are left in place.
        if (RuntimeServices.EqualityOperator(map, null))
            return;
        // Cleared on every fresh bind, so UpdateRowData does not start the add-key animation from
        // a stale flag.
        map.playKeyAnim = false;

        lockPage.parentMap = this;
        lockPage.Init();
        rewardPage.Init();
        rewardPage.parentMap = this;
        bossAvata.SetVisible(false);
        maplayout.mystyle.normal.background = TextureMgr.instance().LoadTexture(map.bgImage, TexturePath.PVE);
        line.mystyle.normal.background = TextureMgr.instance().LoadTexture(map.lineImage, TexturePath.PVE);
        line.rect = new Rect(-11, 140, 640, 625);
        lvlCount = map.Levels.Count;
        curChapter = PVEManager.instance().GetPveChapter(map.curChapterId, map.CampaignType);
        // GetMapOrder is zero-based, hence the +1 in the title. Example: chapter name "Forest",
        // map order 2 and 5 maps in the chapter give "Forest (3/5)". Period chapters take the name
        // from the period chapter info instead.
        int mapIndex = PVEManager.instance().GetMapOrder(map);
        if (!RuntimeServices.EqualityOperator(curChapter, null))
        {
            if (curChapter.isPeriodPVE && !RuntimeServices.EqualityOperator(PVEManager.instance().GetPeriodChapterInfo(), null))
            {
                string chapterName = PVEManager.instance().GetPeriodChapterInfo().GetName();
                Title.txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(chapterName, " ("), mapIndex + 1), "/"), curChapter.getMapCount()), ")");
            }
            else
                Title.txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(curChapter.Name, " ("), mapIndex + 1), "/"), curChapter.getMapCount()), ")");
        }

        // Resetting dtime to shakeTime makes the pulse restart in its growing half on the next
        // UpdateDrop.
        shakeTime = 0.6f;
        dtime = shakeTime;
        // On a count mismatch, every clone is destroyed and the array is emptied, so the block
        // below rebuilds exactly lvlCount items. Example: 8 old items and a 10-level map give 8
        // destroyed and 10 created. When the counts match, the items are reused.
        if (levels.length != lvlCount)
        {
            int i2 = 0;
            for (; i2 < levels.length; i2++)
            {
                UIObject.TryDestroy(levels[i2] as PVELevelItem);
            }

            levels.Clear();
        }

        // The key widget is anchored to the boss level, offset by -11 in x and +18 in y.
        if (!RuntimeServices.EqualityOperator(map.BossLevel, null))
            keyItem.SetPos(map.BossLevel.x - 11, map.BossLevel.y + 18);
        // The key appears when the map has showKey set and either there is no current level or the
        // current level sits at the lastSecond or end position. In every other case the key is
        // hidden and put into the invisible state.
        if (map.showKey && (RuntimeServices.EqualityOperator(map.CurrentLevel, null) || (!RuntimeServices.EqualityOperator(map.CurrentLevel, null)
                              && ((PVEManager.instance().GetLevelPos(map.CurrentLevel) == PVEManager.lItemPos.lastSecond)
                              || (PVEManager.instance().GetLevelPos(map.CurrentLevel) == PVEManager.lItemPos.end)))))
        {
            keyItem.BeginShow(-1);
            keyItem.SetKeyShow(false);
        }
        else
        {
            keyItem.SetVisible(false);
            keyItem.SetState(PVELock.State.invisible);
        }

        if (levels.length == 0)
        {
            int i3 = 0;
            for (; i3 < lvlCount; i3++)
            {
                // Each item is a clone of the `level` template and takes the level whose order
                // matches its array index.
                PVELevelItem tmpItem = Instantiate(level) as PVELevelItem;
                tmpItem.parentMap = this;
                tmpItem.Init();
                tmpItem.SetData(map.getLevelByOrder(i3));
                levels.Add(tmpItem);
            }
        }
        else
        {
            int i4 = 0;
            for (; i4 < levels.length; i4++)
            {
                (levels[i4] as PVELevelItem).parentMap = this;
                (levels[i4] as PVELevelItem).Init();
                (levels[i4] as PVELevelItem).SetData(map.getLevelByOrder(i4));
            }
        }

        // Stops any animation left running on reused or new items; entries that are not
        // PVELevelItem are skipped.
        for (int i5 = 0; i5 < levels.length; i5++)
        {
            PVELevelItem pvl = levels[i5] as PVELevelItem;
            if (pvl != null)
                pvl.StopAnim();
        }

        keyBoard.setValue(map.curKeys, map.unlock_next_keys);
        HashObject seeds = GameMain.instance().getSeed();
        // A new boss clone is made on every bind. Setting bossLoaded is what lets Draw and Update
        // use it.
        if (map.openAllianceBoss && map.allianceBossLoded)
        {
            allianceBossLevel = Instantiate(level) as PVELevelItem;
            allianceBossLevel.Init();
            allianceBossLevel.parentMap = this;
            allianceBossLevel.SetData(map.allianceBossLevel);
            bossLoaded = true;
        }

        UpdateUI();
    }

    private void testKeyAnim()
    {
        UpdateLockState(PVELock.State.addKey, 0);
    }

    public virtual int GetdropState()
    {
        return moveDrop;
    }

    /// <summary>
    /// Applies a one-time size jump before the matching animation starts. Example with width 120:
    /// -1 widens it by 10 on each side to 140 before disapearDrop shrinks it; 1 narrows it by 20 on
    /// each side to 80 so showDrop can grow it. Any other value is only stored.
    /// </summary>
    public virtual void SetdropState(int param)
    {
        moveDrop = param;
        float tmp = 10;
        if (param == -1)
        {
            drop.rect.x = drop.rect.x - tmp;
            drop.rect.y = drop.rect.y - tmp;
            drop.rect.width = drop.rect.width + tmp * 2;
            drop.rect.height = drop.rect.height + tmp * 2;
        }
        else if (param == 1)
        {
            drop.rect.x = drop.rect.x + 2 * tmp;
            drop.rect.y = drop.rect.y + 2 * tmp;
            drop.rect.width = drop.rect.width - tmp * 4;
            drop.rect.height = drop.rect.height - tmp * 4;
        }
    }

    public virtual void SetdropAlpha(float param)
    {
        dropAlpha = param;
    }

    /// <summary>
    /// Grows the marker by 30 px per second on each side, so its width gains 60 per second.
    /// Example: from 80 to 120 takes about 0.67 s, after which moveDrop returns to 0 and pulsing
    /// resumes. Alpha rises by 1.5 per second while below 1 and can end slightly above it.
    /// </summary>
    public virtual void showDrop()
    {
        if (drop.rect.width >= baseRect.width)
        {
            moveDrop = 0;
            return;
        }

        float tmp = 30;
        if (dropAlpha < 1)
            dropAlpha += 1.5f * Time.deltaTime;

        drop.rect.y -= Time.deltaTime * tmp;
        drop.rect.x -= Time.deltaTime * tmp;
        drop.rect.width += Time.deltaTime * tmp * 2;
        drop.rect.height += Time.deltaTime * tmp * 2;
    }

    /// <summary>
    /// Shrinks the marker by 20 px per second on each side while alpha falls by 1.5 per second.
    /// Starting from alpha 1, it ends after about 0.67 s and sets moveDrop back to 0.
    /// </summary>
    public virtual void disapearDrop()
    {
        if (dropAlpha <= 0)
        {
            moveDrop = 0;
            return;
        }

        float tmp = 20;
        dropAlpha -= 1.5f * Time.deltaTime;
        drop.rect.y += Time.deltaTime * tmp;
        drop.rect.x += Time.deltaTime * tmp;
        drop.rect.width -= Time.deltaTime * tmp * 2;
        drop.rect.height -= Time.deltaTime * tmp * 2;
    }

    public override int Draw()
    {
        // The current GUI alpha is saved so it can be restored after the marker and the bird are
        // drawn with their own alpha.
        float tmpAlpha = GUI.color.a;
        // Child rects are relative to this item's rect inside the group.
        GUI.BeginGroup(rect);
        maplayout.Draw();
        line.Draw();
        Color color;
        if (!map.Locked)
        {
            color = GUI.color;
            color.a = dropAlpha;
            GUI.color = color;
            drop.Draw();
            color = GUI.color;
            color.a = tmpAlpha;
            GUI.color = color;
        }

        // Paint order sets the layering: level buttons draw over the background and marker, and
        // the title, key and lock or reward pages come last so they cover the map.
        for (int i = 0; i < levels.length; i++)
            (levels[i] as PVELevelItem).Draw();
        if (map.openAllianceBoss && bossLoaded)
            allianceBossLevel.Draw();
        if (!map.Locked)
            addition.Draw();
        color = GUI.color;
        color.a = birdAlpha;
        GUI.color = color;
        birdLabel.Draw();
        color = GUI.color;
        color.a = tmpAlpha;
        GUI.color = color;
        if (curChapter.isPeriodPVE)
            periodStatus.Draw();
        else
            keyBoard.Draw();
        TitleBG.Draw();
        Title.Draw();
        keyItem.Draw();
        // In period chapters the reward page takes priority over the lock page; other chapters
        // only show the lock page, and only when the map is locked.
        if (curChapter.isPeriodPVE)
        {
            if (PVEManager.instance().NeedShowRewardPage(map))
                rewardPage.Draw();
            else if (map.Locked)
                lockPage.Draw();
        }
        else if (map.Locked)
            lockPage.Draw();
        GUI.EndGroup();
        return 0;
    }

    public override void UpdateData()
    {
        UpdateRowData();
    }

    /// <summary>
    /// Rebinds the existing level items without creating or destroying any of them; SetRowData is
    /// where the clones are built.
    /// </summary>
    private void UpdateRowData()
    {
        bossAvata.SetVisible(false);
        maplayout.mystyle.normal.background = TextureMgr.instance().LoadTexture(map.bgImage, TexturePath.PVE);
        line.mystyle.normal.background = TextureMgr.instance().LoadTexture(map.lineImage, TexturePath.PVE);
        line.rect = new Rect(-11, 140, 640, 625);
        lvlCount = map.Levels.Count;
        // This branch runs only when the key is not already in showKey or addKey, so repeated
        // refreshes do not restart its animation. It applies the same position test as SetRowData.
        // A lastSecond level first gets a call with delay 5. A following call then passes 2 for a
        // boss level or an end position, and 0 otherwise.
        if (map.showKey && !((keyItem.GetState() == PVELock.State.showKey) || (keyItem.GetState() == PVELock.State.addKey))
                        && (RuntimeServices.EqualityOperator(map.CurrentLevel, null) || (!RuntimeServices.EqualityOperator(map.CurrentLevel, null)
                        && ((PVEManager.instance().GetLevelPos(map.CurrentLevel) == PVEManager.lItemPos.lastSecond)
                        || (PVEManager.instance().GetLevelPos(map.CurrentLevel) == PVEManager.lItemPos.end)))))
        {
            if (!RuntimeServices.EqualityOperator(map.CurrentLevel, null) && (PVEManager.instance().GetLevelPos(map.CurrentLevel) == PVEManager.lItemPos.lastSecond))
                UpdateLockState(PVELock.State.showKey, 5);

            if (!RuntimeServices.EqualityOperator(map.CurrentLevel, null)
                && ((map.CurrentLevel.type == "boss") || (PVEManager.instance().GetLevelPos(map.CurrentLevel) == PVEManager.lItemPos.end)))
                UpdateLockState(PVELock.State.showKey, 2);
            else
                UpdateLockState(PVELock.State.showKey, 0);
        }
        else if (map.playKeyAnim)
        {
            if ((keyItem.GetState() == PVELock.State.showKey) || (keyItem.GetState() == PVELock.State.normal))
            {
                UpdateLockState(PVELock.State.addKey, 0);
                map.playKeyAnim = false;
            }
        }
        else if (!map.showKey)
        {
            if ((keyItem.GetState() == PVELock.State.showKey) || (keyItem.GetState() == PVELock.State.normal))
                UpdateLockState(PVELock.State.invisible, 0);
        }

        shakeTime = 0.6f;
        dtime = shakeTime;
        for (int i2 = 0; i2 < levels.length; i2++)
        {
            PVELevelItem ilvl = levels[i2] as PVELevelItem;
            ilvl.parentMap = this;
            // Fade-in is set before SetData; showFadeIn is cleared after the loop, so it applies
            // to a single refresh.
            if (map.showFadeIn)
                ilvl.Set2FadeInState();
            ilvl.SetData(map.getLevelByOrder(i2));
        }

        if (map.openAllianceBoss && map.allianceBossLoded)
        {
            // The old boss clone is cleared and destroyed only when it was marked loaded, and then
            // it is always recreated.
            if (bossLoaded && allianceBossLevel != null)
            {
                allianceBossLevel.Clear();
                UIObject.TryDestroy(allianceBossLevel);
            }

            allianceBossLevel = Instantiate(level) as PVELevelItem;
            allianceBossLevel.Init();
            allianceBossLevel.parentMap = this;
            // The boss fades in only the first time it appears; flipping both flags makes later
            // refreshes show it directly.
            if (map.bossShowFirst && !map.bossShowed)
            {
                allianceBossLevel.Set2FadeInState();
                map.bossShowFirst = false;
                map.bossShowed = true;
            }

            allianceBossLevel.SetData(map.allianceBossLevel);
            bossLoaded = true;
        }
        else
            bossLoaded = false;
        map.showFadeIn = false;
        UpdateUI();
    }

    public virtual void UpdateUI()
    {
        if (RuntimeServices.EqualityOperator(map, null))
            return;
        Rect rect = default(Rect);
        PVEMapMenu menu = MenuMgr.instance.getMenu("PVEMapMenu") as PVEMapMenu;
        // The lock page shows the previous map's key progress.
        PVEMap premap = PVEManager.instance().getPreMap(map.Id, curChapter.CampaignType);
        if (!RuntimeServices.EqualityOperator(premap, null))
            lockPage.UpdateKeyCount(premap.curKeys, premap.unlock_next_keys);
        if (!RuntimeServices.EqualityOperator(curChapter.CurrentMap, null))
        {
            rect = new Rect(162, 524, 300, 150);
            if (menu != null)
                menu.chapterSub.UpdateUntouchArea(rect);
            if (curChapter.isPeriodPVE)
            {
                lockPage.ShowKeyRelatedComponents(false);
                if (!RuntimeServices.EqualityOperator(premap, null) && !premap.Locked && premap.passedAll)
                {
                    lockPage.btnUnlock.changeToBlue();
                    lockPage.lockDesc.txt = fortress.Data.getArString("Pve.ClickToUnlock");
                }
                else
                {
                    lockPage.btnUnlock.changeToGrey();
                    lockPage.lockDesc.txt = fortress.Data.getArString("Pve.UnlockAfterFinish");
                }

                rewardPage.SetMap(map);
                periodStatus.SetMap(map);
            }
            else
            {
                lockPage.ShowKeyRelatedComponents(true);
                // Blue, meaning unlockable, needs the previous map to hold at least
                // unlock_next_keys keys. It also needs either the previous map to be the chapter's
                // current map and unlocked, or this map to be the current map. Example: 3 keys
                // with 3 required on an unlocked current previous map gives blue. UnlockMap uses
                // the same test.
                if ((!RuntimeServices.EqualityOperator(premap, null) && (premap.Id == curChapter.CurrentMap.Id) && !premap.Locked && premap.curKeys >= premap.unlock_next_keys)
                    || (!RuntimeServices.EqualityOperator(premap, null) && (map.Id == curChapter.CurrentMap.Id) && premap.curKeys >= premap.unlock_next_keys))
                {
                    lockPage.btnUnlock.changeToBlue();
                    lockPage.lockDesc.txt = fortress.Data.getArString("Pve.MapHint");
                }
                else if (!RuntimeServices.EqualityOperator(premap, null) && !premap.Locked && premap.isLastLevel())
                {
                    lockPage.btnUnlock.changeToGreen();
                    lockPage.lockDesc.txt = fortress.Data.getArString("Pve.MapHintBuy");
                }
                else
                {
                    lockPage.btnUnlock.changeToGrey();
                    lockPage.lockDesc.txt = fortress.Data.getArString("Pve.MapHint");
                }
            }
        }
        else
            lockPage.btnUnlock.changeToGrey();
        // The lock page is started only from invisible, so an animation already running is not
        // restarted.
        if (map.Locked && (lockPage.CurState == PVEUnlock.ShowState.invisible))
            lockPage.CurState = PVEUnlock.ShowState.underShow;

        if (!map.Locked && !RuntimeServices.EqualityOperator(map.CurrentLevel, null) && (map.CurrentLevel.showState == PVELevel.renderState.hilight))
        {
            drop.SetVisible(true);
            // The marker is repositioned only while no grow or shrink is running. Example: a
            // normal level at (100, 200) gives baseRect (100, 275, 120, 45.5) and a marker at
            // (122, 300). A boss at the same spot gives baseRect (78, 291, 165, 63) and a marker
            // at (100, 316).
            if (moveDrop == 0)
            {
                dropAlpha = 1;
                if (map.CurrentLevel.type == "boss")
                    baseRect = new Rect((float)map.CurrentLevel.x - 22, (float)(map.CurrentLevel.y + 91), 165, 63);
                else
                    baseRect = new Rect((float)map.CurrentLevel.x, (float)(map.CurrentLevel.y + 75), 120, 45.5f);
                drop.rect = baseRect;
                drop.rect.x = drop.rect.x + 22;
                drop.rect.y = drop.rect.y + 25;
                initY = map.CurrentLevel.y - 9;
                curPos.x = baseRect.x;
                curPos.y = baseRect.y;
                destPos.x = baseRect.x;
                destPos.y = baseRect.y;
            }

            dropPos = drop.rect;
            playAnimation(true);
        }
        else
            drop.SetVisible(moveDrop != 0);
        leveDesc.SetVisible(false);
        if (!RuntimeServices.EqualityOperator(map.BossLevel, null) && map.showBossAvatar)
        {
            bossAvata.SetVisible(true);
            bossAvata.rect.x = map.BossLevel.x + 40;
            bossAvata.rect.y = map.BossLevel.y - 30;
        }

        if (keyBoard.State != PVEKeyBoard.ShowState.disapear)
            keyBoard.State = PVEKeyBoard.ShowState.normal;
        long lid = March.instance().getCurPVELevelId();
        // Integer division maps a level id to its map. Example: lid 12005 gives 12, so this path
        // runs for map 12. If the level is not found, the method returns before the button states
        // below are updated.
        if ((lid != -1) && (lid / 1000 == map.Id))
        {
            PVELevel lvl = map.getLevelByid(lid);
            if (RuntimeServices.EqualityOperator(lvl, null))
                return;
            if (lvl.type == "boss")
            {
                addition.rect.y = lvl.y + 66;
                addition.rect.x = lvl.x;
            }
            else
            {
                addition.rect.y = lvl.y + 42;
                addition.rect.x = lvl.x + 3;
            }

            MarchVO mch = March.instance().getPVEMarchBylid(lid);
            addition.SetVisible(true);
            addition.SetData(mch, lvl);
            leveDesc.txt = lvl.Name;
            // The marker is hidden while the marching level is the current one, and map touch is
            // disabled during the march.
            if (!RuntimeServices.EqualityOperator(map.CurrentLevel, null) && lvl.Id == map.CurrentLevel.Id)
                drop.SetVisible(false);
            if (menu != null)
                menu.chapterSub.DisableTouch(true);
        }
        else if (!map.Locked && !RuntimeServices.EqualityOperator(map.CurrentLevel, null))
        {
            addition.SetVisible(true);
            if (map.CurrentLevel.type == "boss")
            {
                addition.rect.x = map.CurrentLevel.x + 5;
                addition.rect.y = map.CurrentLevel.y + 77;
            }
            else
            {
                addition.rect.y = map.CurrentLevel.y + 45;
                addition.rect.x = map.CurrentLevel.x + 5;
            }

            addition.SetData(null, map.CurrentLevel);
            if (map.CurrentLevel.showState == PVELevel.renderState.hilight)
                leveDesc.SetVisible(true);
            else
                leveDesc.SetVisible(false);
            // The name label normally sits right of the level. If that puts it at x 540 or beyond,
            // it moves below. Example: level x 450 gives 555, so x becomes 426 and y becomes the
            // level's y + 127.
            leveDesc.rect.x = map.CurrentLevel.x + 105;
            leveDesc.rect.y = map.CurrentLevel.y + 56;
            if (leveDesc.rect.x >= 540)
            {
                leveDesc.rect.x = map.CurrentLevel.x - 24;
                leveDesc.rect.y = map.CurrentLevel.y + 127;
            }

            leveDesc.txt = map.CurrentLevel.Name;
            if (menu != null)
                menu.chapterSub.DisableTouch(false);
        }
        else
        {
            addition.SetVisible(false);
            if (menu != null)
                menu.chapterSub.DisableTouch(false);
        }

        // Level buttons are disabled while the map is locked.
        for (int i = 0; i < levels.length; i++)
        {
            PVELevelItem child = levels[i] as PVELevelItem;
            if (map.Locked)
                child.btn.SetDisabled(true);
            else
                child.btn.SetDisabled(false);
        }

        // This test uses the map flags rather than bossLoaded.
        if (map.openAllianceBoss && map.allianceBossLoded)
        {
            if (map.Locked)
                allianceBossLevel.btn.SetDisabled(true);
            else
                allianceBossLevel.btn.SetDisabled(false);
        }
    }

    public virtual void UpdateLockState(PVELock.State state, float time)
    {
        PVEMapMenu mapmenu = MenuMgr.instance.getMenu("PVEMapMenu") as PVEMapMenu;
        if (mapmenu != null)
            mapmenu.chapterSub.DisapearClouds();
        // Touch is disabled while a key is being added.
        if (state == PVELock.State.addKey && mapmenu != null)
        {
            mapmenu.chapterSub.DisableTouch(true);
        }

        if (!RuntimeServices.EqualityOperator(map.BossLevel, null))
            keyItem.SetPos(map.BossLevel.x - 11, map.BossLevel.y + 18);
        // Only the first showKey uses BeginShow with the given delay; every other state is set at
        // once.
        if ((state == PVELock.State.showKey) && keyItem.IsFirst())
        {
            keyItem.BeginShow(time);
            keyItem.SetKeyShow(false);
        }
        else
            keyItem.SetState(state);
    }

    public override void Update()
    {
        PVEMapItem tmpMapItem = this;
        addition.Update();
        keyItem.Update();
        // When the key animation reports addDone, the keyboard is refreshed so it shows the new
        // key count.
        if (keyItem.GetState() == PVELock.State.addDone)
            keyBoard.setValue(map.curKeys, map.unlock_next_keys);
        keyBoard.Update();
        lockPage.Update();
        periodStatus.Update();
        for (int i = 0; i < levels.length; i++)
            (levels[i] as PVELevelItem).Update();
        if (map.openAllianceBoss && bossLoaded)
            allianceBossLevel.Update();
        if (moveDrop == 1)
            showDrop();
        else if (moveDrop == -1)
            disapearDrop();
        else
            UpdateDrop();
        // idleTimes keeps falling during a flight; playbirdAnim resets it when the flight ends.
        idleTimes -= Time.deltaTime;
        if ((idleTimes <= 0) && !isPlaying)
            isPlaying = true;
        if (isPlaying)
            tmpMapItem.playbirdAnim();
    }

    private void MoveDrop()
    {
    }

    /// <summary>
    /// Only sets the animation flags. Stopping also restores the marker's y to the position
    /// captured in UpdateUI.
    /// </summary>
    public virtual void playAnimation(bool _start)
    {
        if (_start)
        {
            isPlayAnimation = true;
            bRebound = true;
        }
        else
        {
            isPlayAnimation = false;
            drop.rect.y = dropPos.y;
            bRebound = false;
        }
    }

    public virtual void UpdateDrop()
    {
        if (!visible)
            return;
        // dtime wraps over a period of 2 * shakeTime, which is 1.2 s with the 0.6 set elsewhere.
        // Example: 1.25 becomes 0.05.
        dtime += Time.deltaTime;
        if (dtime > shakeTime * 2)
            dtime -= shakeTime * 2;
        float tmp = 15;
        // In the first half the marker shrinks by 15 px per second on each side, for 9 px over 0.6
        // s, and alpha rises by 0.5 per second. In the second half it grows back and fades.
        if (dtime < shakeTime)
        {
            dropAlpha += 0.5f * Time.deltaTime;
            drop.rect.y += Time.deltaTime * tmp;
            drop.rect.x += Time.deltaTime * tmp;
            drop.rect.width -= Time.deltaTime * tmp * 2;
            drop.rect.height -= Time.deltaTime * tmp * 2;
        }
        else
        {
            // Any width below baseRect is snapped back to baseRect offset by (22, 27) before
            // growing, which limits the pulse's size.
            if (drop.rect.width < baseRect.width)
            {
                drop.rect = baseRect;
                drop.rect.x = drop.rect.x + 22;
                drop.rect.y = drop.rect.y + 27;
            }

            dropAlpha -= 0.5f * Time.deltaTime;
            drop.rect.y -= Time.deltaTime * tmp;
            drop.rect.x -= Time.deltaTime * tmp;
            drop.rect.width += Time.deltaTime * tmp * 2;
            drop.rect.height += Time.deltaTime * tmp * 2;
        }
    }

    public virtual void UnlockMap(object clickParam)
    {
        // The unlock request is made for the previous map's id. A chapter with CampaignType 1 goes
        // to UnlockEliteMap, and every other type goes to UnlockMap. PlayUnlockAnim is the
        // callback for both.
        PVEMap premap = PVEManager.instance().getPreMap(map.Id, curChapter.CampaignType);
        if ((!RuntimeServices.EqualityOperator(premap, null) && (premap.Id == curChapter.CurrentMap.Id)
             && !premap.Locked && premap.curKeys >= premap.unlock_next_keys)
            || (!RuntimeServices.EqualityOperator(premap, null) && (map.Id == curChapter.CurrentMap.Id) && premap.curKeys >= premap.unlock_next_keys))
        {
            if (!RuntimeServices.EqualityOperator(map, null) && !RuntimeServices.EqualityOperator(premap, null))
            {
                PVEChapter chapter = PVEManager.instance().GetPveChapter(premap.curChapterId, premap.CampaignType);
                bool isPeriod = !RuntimeServices.EqualityOperator(chapter, null) && chapter.isPeriodPVE;
                if (chapter.CampaignType == 1)
                    UnityNet.UnlockEliteMap(premap.Id, isPeriod, PlayUnlockAnim);
                else
                    UnityNet.UnlockMap(premap.Id, isPeriod, PlayUnlockAnim);
            }
        }
        else
            MenuMgr.instance.PushMenu("PVEBuyKeyMenu", this, "trans_pop");
    }

    /// <summary>
    /// Commits the unlock through PVEManager and re-enables the touch that PlayUnlockAnim disabled.
    /// </summary>
    public virtual void UnlockData()
    {
        PVEManager.instance().Unlock(null, map);
        PVEMapMenu menu = MenuMgr.instance.getMenu("PVEMapMenu") as PVEMapMenu;
        if (menu != null)
            menu.chapterSub.DisableTouch(false);
    }

    public virtual void PlayUnlockAnim(HashObject result)
    {
        lockPage.CurState = PVEUnlock.ShowState.unlock;
        PVEMapMenu menu = MenuMgr.instance.getMenu("PVEMapMenu") as PVEMapMenu;
        if (menu != null)
            menu.chapterSub.DisableTouch(true);
    }

    private void playbirdAnim()
    {
        // The bird drifts up and left at 10 and 12 px per second throughout a flight.
        birdLabel.rect.x -= 10 * Time.deltaTime;
        birdLabel.rect.y -= 12 * Time.deltaTime;
        if (RuntimeServices.EqualityOperator(birdTextures, null))
            return;
        // An exhausted flight resets everything: new cycle and idle counts, a cleared texture, a
        // random position and alpha 1. The last cycle, where loopTimesBird is 1, fades out at 1
        // per second.
        if (loopTimesBird <= 0)
        {
            loopTimesBird = UnityEngine.Random.Range(4, 10);
            idleTimes = UnityEngine.Random.Range(1f, 30f);
            isPlaying = false;
            birdLabel.mystyle.normal.background = null;
            birdLabel.rect.x = UnityEngine.Random.Range(0, 400);
            birdLabel.rect.y = UnityEngine.Random.Range(100, 600);
            birdAlpha = 1;
        }
        else if (loopTimesBird < 2)
        {
            birdAlpha -= Time.deltaTime;
        }

        time -= Time.deltaTime;
        if (time >= 0)
            return;
        // A new frame starts every 0.125 s. With four textures the index wraps at 4 back to 2, or
        // to imgCount - 2 (3) after the final cycle. Because textures are drawn only below the
        // array length, index 4 shows no new texture.
        curFrameIndex++;
        if ((curFrameIndex >= imgCount) || (curFrameIndex >= birdTextures.length))
        {
            loopTimesBird--;
            if (loopTimesBird <= 0)
                curFrameIndex = imgCount - 2;
            else
                curFrameIndex = 2;
        }

        time += 0.125f;
        if (curFrameIndex < birdTextures.length)
            birdLabel.mystyle.normal.background = (Texture2D)(birdTextures[curFrameIndex - 1] as Texture);
    }

    public override void Clear()
    {
        // Items that are not PVELevelItem are skipped. Init must run again before reuse, because
        // both arrays end up empty.
        for (int i = 0; i < levels.length; i++)
        {
            PVELevelItem mapItem = levels[i] as PVELevelItem;
            if (mapItem == null)
            {
                continue;
            }

            mapItem.Clear();
            UIObject.TryDestroy(mapItem);
        }

        birdTextures.Clear();
        levels.Clear();
        // The boss clone is destroyed only when the map flags say it exists and the reference is
        // set.
        if (map.openAllianceBoss && map.allianceBossLoded && allianceBossLevel != null)
        {
            allianceBossLevel.Clear();
            UIObject.TryDestroy(allianceBossLevel);
        }

        lockPage.Clear();
    }
}
