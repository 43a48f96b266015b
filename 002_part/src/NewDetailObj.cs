/*
 * Renders a battle report as a scrollable two-section list, with a button that posts an
 * alliance-boss help request to alliance chat. Init must run first: it readies the labels, scroll
 * view and button and wires the button's click handler. setData takes a Hashtable with a header
 * and a data object and stores them in shared fields. It then clears the scroll view and calls
 * renderDetail, which builds both titles, one ReportTroopItem row per unit entry, optional
 * alliance war wall summaries and the help button. Draw and Update only forward to the scroll
 * view; clearComponent empties the row containers between reports.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityScript.Lang;

[Serializable]
public class NewDetailObj : UIObject
{
    public Label labelAttackerHeader;
    public Label labelAttackerTitle;
    public Label labelDefenderHeader;
    public Label labelDefenderTitle;
    public Label attackerUnderLine;
    public Label defenderUnderLine;
    public Label allianceWarAttackerSummary;
    public Label allianceWarDefenderSummary;
    public ScrollView scrollView;
    public Button btnHelp;

    /// <summary>
    /// Report header and body taken from setData's argument; renderDetail, ReqAllianceHelp and
    /// CheckIsWorldBoss all read them, so they must be set before any of those run.
    /// </summary>
    HashObject g_header;
    HashObject g_data;
    /// <summary>
    /// Holds the header's reportType. It is assigned only when that key exists, so otherwise it
    /// keeps the value from the previous report.
    /// </summary>
    int g_marchStatus;

    public ComposedUIObj componentAtkHeader;
    public ComposedUIObj componentDefHeader;
    public ComposedUIObj componentAttacker;
    public ComposedUIObj componentDefender;
    public ReportTroopItem clone_troopDetail;

    /// <summary>
    /// Running row counts, reset by setData. They choose which row hides its divider and which rows
    /// get a background, and they decide the minimum height of the first container.
    /// </summary>
    int attackerCount;
    int defenderCount;

    public NewDetailObj()
    {
    }

    public override void Init()
    {
        this.labelAttackerHeader.Init();
        this.labelAttackerTitle.Init();
        this.labelDefenderHeader.Init();
        this.labelDefenderTitle.Init();
        this.scrollView.Init();
        this.btnHelp.Init();
        this.btnHelp.txt = fortress.Data.getArString("Common.InviteAlliance");
        this.btnHelp.changeToBlue();

        this.btnHelp.OnClick = ReqAllianceHelp;
    }

    /// <summary>
    /// Builds the chat payload from the location id and, when a boss record is found, appends
    /// ":level:name". The boss lookup uses the integer id divided by 1000, so "5001" looks up 5.
    /// </summary>
    void ReqAllianceHelp()
    {
        bool bSocket = true;

        String wid = fortress.Global.GetString(g_data["lid"].Value);

        int lid = (int)fortress.Global.INT32(g_data["lid"].Value) / 1000;
        HashObject boss = PVEManager.instance().getCurAllianceBoss(lid);
        if (!(boss == null || boss["level"] == null || boss["name"] == null))
        {

            wid = wid + ":";
            wid = wid + fortress.Global.GetString(boss["level"]);
            wid = wid + ":";
            wid = wid + fortress.Global.GetString(boss["name"]);
        }

        // Uses the socket only when chat-over-socket is enabled and the socket instance exists and
        // reports m_bInitOK as true; otherwise it falls back to ChatData.
        if (fortress.Data.bChatSocket && SocketConnect.getInstance() != null && SocketConnect.getInstance().m_bInitOK == bSocket)
            SocketConnect.getInstance().sendChatWithAddition("alliance", wid, "alliance_boss");
        else
            ChatData.getInstance().sendChatWithAddition("alliance", wid, "alliance_boss");

        // Greying the button after sending shows that the request has gone out.
        btnHelp.changeToGrey();
    }

    public override int Draw()
    {

        // Wraps drawing in a group at this object's rect, so the scroll view draws in coordinates
        // relative to it.
        GUI.BeginGroup(this.rect);
        this.scrollView.Draw();
        GUI.EndGroup();

        return 0;
    }

    public override void Update()
    {
        this.scrollView.Update();
    }


    /// <summary>
    /// Expects a Hashtable with "header" and "data" entries. Items from the previous report leave
    /// the scroll view before rendering, and the counters restart at zero so striping begins again.
    /// </summary>
    public virtual void setData(object _data)
    {

        g_header = (((_data as Hashtable))[("header")] as HashObject);
        g_data = (((_data as Hashtable))[("data")] as HashObject);

        if (!(g_header["reportType"] == null))
            g_marchStatus = fortress.Global.INT32(g_header["reportType"]);

        this.scrollView.clearUIObject();
        this.scrollView.MoveToTop();
        this.attackerCount = 0;
        this.defenderCount = 0;
        this.renderDetail();

        // Runs after renderDetail because renderDetail writes labelDefenderTitle, and this
        // override has to replace that text.
        if (this.CheckIsWorldBoss())
            this.ModifyTitleForWorldBoss();
    }

    /// <summary>
    /// Returns the defender title text it built; setData ignores the return value.
    /// </summary>
    string renderDetail()
    {

        // Holds true, so each later comparison against it is a plain truth test of the flag.
        bool no = true;
        NewDetailObj roger = this;

        UnityScript.Lang.Array attackerKey = _Global.GetObjectKeys(g_data["fght"]["s0"]);							// store attacker's key in fght
        UnityScript.Lang.Array defenderKey = _Global.GetObjectKeys(g_data["fght"]["s1"]);							// store defender's key in fght

        UnityScript.Lang.Array tmpArray = new UnityScript.Lang.Array();
        int j = 0;

        // Attacker Header
        this.labelAttackerHeader.txt = (fortress.Data.getArString("Common.Attackers") as string).ToUpper();

        UnityScript.Lang.Array windowTitle = new UnityScript.Lang.Array();
        int[] enemyWinner = new int[]{
			0, // ATTACKER
			0// WINNER
		};

        bool bTownHall = false;
        bool bDefenderWin = false;
        bool bAllianceBoss = false;

        // A location id that isn't a time-period level and ends in "001" counts as a town hall. An
        // id shorter than three characters would make Substring throw.
        if (g_data["lid"] != null)
        {
            String sWildLocationID = g_data["lid"].Value.ToString();
            bool bIsTimePeriodLevel = PVEManager.instance().isTimePeriodLevel(fortress.Global.INT64(sWildLocationID));

            if (!bIsTimePeriodLevel)
            {
                // town hall
                String lastThree = sWildLocationID.Substring(sWildLocationID.Length - 3, 3);
                if (lastThree == "001")
                    bTownHall = true;
            }
        }

        // With a non-empty attacker name the title reads "(name)", plus " - (x,y)" outside town
        // halls and alliance wars; otherwise it reads "(Enemy)" from the localized string.
        if (!(g_header["atknm"] == null || object.Equals(g_header["atknm"].Value, string.Empty)))
        {
            enemyWinner[0] = 1;
            windowTitle.push("(");
            windowTitle.push(g_header["atknm"].Value);																// w_atk_name
            windowTitle.push(")");

            if (!bTownHall)
            {
                if (!(g_header["atkxcoord"] == null)
                    && !(g_header["atkxcoord"].Value == null)
                    && g_data["awar"] == null)									// is not alliance war
                    windowTitle.push((" - (" + g_header["atkxcoord"].Value + "," + g_header["atkycoord"].Value + ")"));
            }
        }
        else
        {
            enemyWinner[0] = 0;																						// Enemy
            windowTitle.push("(");
            windowTitle.push(fortress.Data.getArString("Common.Enemy"));											// Enemy
            windowTitle.push(")");
        }
        tmpArray.push(windowTitle.join(string.Empty));

        // Adds the winner suffix only for non-world-boss reports where winner is 1 or 2 and the
        // status is below 100. For name Red at 10,20 the result is "(Red) - (10,20)- Winner"
        // followed by a newline.
        if (!roger.CheckIsWorldBoss()
            && (fortress.Global.INT32(g_data["winner"]) == 1 || fortress.Global.INT32(g_data["winner"]) == 2)	// if winner is attacker
            && g_marchStatus < 100)																			// check stable march type
        {
            tmpArray.push((("- " + fortress.Data.getArString("Common.Winner")) + "\n"));		// add winner windows title
            enemyWinner[1] = 1;
        }
        else
        {
            tmpArray.push((string.Empty + "\n"));
            enemyWinner[1] = 0;
        }

        this.labelAttackerTitle.txt = tmpArray.join(string.Empty);

        // Attacker Content
        string unitName = null;
        string unitKey = null;
        UnityScript.Lang.Array tmpKeyArray = null;
        int i = 0;
        // This loop reads the s1 side of fght and puts its rows into componentAttacker. Each
        // region key drops its "r", so "r3" becomes 3.
        for (; i < defenderKey.length; i++)
        {
            int defNum = fortress.Global.INT32(System.Convert.ToString(defenderKey[i]).Replace("r", string.Empty));					// replace r to blank space

            tmpKeyArray = _Global.GetObjectKeys(g_data["fght"]["s1"][(string)defenderKey[i]]);
            j = 0;
            for (; j < tmpKeyArray.length; j++)
            {

                unitName = (string)tmpKeyArray[j];
                ReportTroopItem defender_Detail = (ReportTroopItem)UnityEngine.Object.Instantiate(this.clone_troopDetail);
                defender_Detail.Init();

                // Drops the first character of the unit name, so "u12" gives "12". That id then
                // chooses between the fortName.f and unitName.u localization keys, depending on
                // whether Walls includes it.
                unitKey = unitName.Substring(1, UnityScript.Lang.Extensions.get_length(unitName) - 1);

                if (Walls.instance().isIncludedUnit(fortress.Global.INT32(unitKey)))
                    defender_Detail.troopName.txt = fortress.Data.getArString(defNum, "fortName.f" + unitKey);
                else
                    defender_Detail.troopName.txt = fortress.Data.getArString(defNum, "unitName.u" + unitKey);

                // The ap prefix followed by "0" to "3" selects the fought, survived, lost and
                // revived counts for this unit.
                defender_Detail.foughtNum.txt = fortress.Global.NumFormat(fortress.Global.INT64(g_data["fght"]["s1"][(string)defenderKey[i]][unitName][fortress.Global.ap + "0"]));
                defender_Detail.survivedNum.txt = fortress.Global.NumFormat(fortress.Global.INT64(g_data["fght"]["s1"][(string)defenderKey[i]][unitName][fortress.Global.ap + "1"]));
                defender_Detail.lostNume.txt = fortress.Global.NumFormat(fortress.Global.INT64(g_data["fght"]["s1"][(string)defenderKey[i]][unitName][fortress.Global.ap + "2"]));
                defender_Detail.revivedNum.txt = fortress.Global.NumFormat(fortress.Global.INT64(g_data["fght"]["s1"][(string)defenderKey[i]][unitName][fortress.Global.ap + "3"]));

                this.attackerCount++;

                // The first row hides its divider line and every even-numbered row shows its
                // background, which gives alternating stripes.
                if (this.attackerCount == 1)
                {
                    defender_Detail.line.SetVisible(false);
                }

                if (this.attackerCount % 2 == 0)
                {
                    defender_Detail.bg.SetVisible(true);
                }
                this.componentAttacker.addUIObject(defender_Detail);
            }
        }
        this.componentAttacker.AutoLayout();

        // With fewer than four rows, the container is still given four rows of height, which keeps
        // the defender section at a fixed offset.
        if (this.attackerCount < 4)
        {
            this.componentAttacker.rect.height = 4 * clone_troopDetail.rect.height;
        }

        if (!(g_data["awar"] == null))	// is alliance war
        {
            // "ap + 1" becomes the same string as ap followed by "1". The lost wall hit points are
            // before minus after, so 500 and 320 give 180.
            int w_wall_hp = fortress.Global.INT32(g_data["awar"]["wall_hp"][fortress.Global.ap + 1]);	// atk wall hp
            int b_wall_hp = fortress.Global.INT32(g_data["awar"]["wall_hp"][fortress.Global.ap + 0]);	// before atk wall hp


            this.allianceWarAttackerSummary.txt = fortress.Data.getArString("Battlerecord.destroy");
            this.allianceWarAttackerSummary.SetVisible(true);
            string lostWallString = string.Format(fortress.Data.getArString("Battlepop.citywalllost"), b_wall_hp - w_wall_hp);

            // When both values are zero, a dedicated message replaces the "lost 0" text.
            if (b_wall_hp == 0 && w_wall_hp == 0) lostWallString = fortress.Data.getArString("Battlerecord.citywallzero");

            this.allianceWarDefenderSummary.txt = lostWallString;
            this.allianceWarDefenderSummary.SetVisible(true);
        }
        else
        {
            this.allianceWarAttackerSummary.SetVisible(false);
            this.allianceWarDefenderSummary.SetVisible(false);
        }

        // This sequence of addUIObject calls fixes the order in which the attacker section's
        // pieces appear in the scroll view.
        this.scrollView.addUIObject(this.componentAtkHeader);
        this.scrollView.addUIObject(this.allianceWarAttackerSummary);
        this.scrollView.addUIObject(this.attackerUnderLine);
        this.scrollView.addUIObject(this.componentAttacker);


        // defender header
        this.labelDefenderHeader.txt = (fortress.Data.getArString("Common.Defenders") as string).ToUpper();


        // title
        tmpArray.clear();

        // For town halls the defender title names no one. Battle 1 marks an alliance boss, and
        // winner 0 or 2 shows the attack-again prompt; both flags later suppress the help button.
        if (bTownHall)
        {
            if (g_header != null && g_header["battle"] != null && (fortress.Global.INT32(g_header["battle"]) == 1))
                bAllianceBoss = true;

            if (g_data["winner"] != null && (fortress.Global.INT32(g_data["winner"]) == 0 || fortress.Global.INT32(g_data["winner"]) == 2))
            {	// if defender is win
                tmpArray.push(fortress.Data.getArString("AllianceBoss.AttackAgain") + "\n");
                bDefenderWin = true;
            }
            else
                tmpArray.push("\n");
        }
        else
        {
            // Outside town halls the title is the defender name plus the winner suffix, shown only
            // when winner is 0 and the report isn't a world boss.
            tmpArray.push(g_header["defnm"].Value);
            if (g_data["winner"] != null && fortress.Global.INT32(g_data["winner"]) == 0 && !roger.CheckIsWorldBoss())
                tmpArray.push((" - " + fortress.Data.getArString("Common.Winner")) + "\n");
            else
                tmpArray.push("\n");
        }
        this.labelDefenderTitle.txt = tmpArray.join(string.Empty);

        // Defender Content
        UnityScript.Lang.Array sortedUnitKey = null;
        // When reportType exists and marchtype is above 100, the defender side shows a single row
        // of "???" instead of real troop data.
        if (!(g_header["reportType"] == null) && fortress.Global.INT32(g_header["marchtype"]) > 100)
        {
            ReportTroopItem defender_Detail = (ReportTroopItem)UnityEngine.Object.Instantiate(this.clone_troopDetail);
            defender_Detail.Init();
            defender_Detail.troopName.txt = "???";
            defender_Detail.foughtNum.txt = "???";
            defender_Detail.survivedNum.txt = "???";
            defender_Detail.lostNume.txt = "???";
            defender_Detail.revivedNum.txt = "???";
            defender_Detail.line.SetVisible(false);
            this.componentDefender.addUIObject(defender_Detail);
        }
        else
        {
            i = 0;
            // This loop reads the s0 side of fght into componentDefender and uses the same key
            // parsing, counters and striping as the first loop.
            for (; i < attackerKey.length; i++)
            {
                int unitNum = fortress.Global.INT32(System.Convert.ToString(attackerKey[i]).Replace("r", string.Empty));					// replace r to blank space

                tmpKeyArray = _Global.GetObjectKeys(g_data["fght"]["s0"][(string)attackerKey[i]]);
                sortedUnitKey = tmpKeyArray;
                j = 0;
                for (; j < sortedUnitKey.length; j++)
                {

                    unitName = (string)sortedUnitKey[j];
                    ReportTroopItem defender_Detail = (ReportTroopItem)UnityEngine.Object.Instantiate(this.clone_troopDetail);
                    defender_Detail.Init();

                    unitKey = unitName.Substring(1, UnityScript.Lang.Extensions.get_length(unitName) - 1);

                    if (Walls.instance().isIncludedUnit(fortress.Global.INT32(unitKey)))
                        defender_Detail.troopName.txt = fortress.Data.getArString(unitNum, "fortName.f" + unitKey);
                    else
                        defender_Detail.troopName.txt = fortress.Data.getArString(unitNum, "unitName.u" + unitKey);

                    defender_Detail.foughtNum.txt = fortress.Global.NumFormat(fortress.Global.INT64(g_data["fght"]["s0"][(string)attackerKey[i]][unitName][fortress.Global.ap + "0"]));
                    defender_Detail.survivedNum.txt = fortress.Global.NumFormat(fortress.Global.INT64(g_data["fght"]["s0"][(string)attackerKey[i]][unitName][fortress.Global.ap + "1"]));
                    defender_Detail.lostNume.txt = fortress.Global.NumFormat(fortress.Global.INT64(g_data["fght"]["s0"][(string)attackerKey[i]][unitName][fortress.Global.ap + "2"]));
                    defender_Detail.revivedNum.txt = fortress.Global.NumFormat(fortress.Global.INT64(g_data["fght"]["s0"][(string)attackerKey[i]][unitName][fortress.Global.ap + "3"]));

                    // Marchtype 16 is the same test that CheckIsWorldBoss uses. It masks each
                    // row's name, fought, survived and revived values but leaves the lost count
                    // visible.
                    if (!(g_header["marchtype"] == null) && fortress.Global.INT32(g_header["marchtype"]) == 16)
                        roger.ModifyDefenderItemForWorldBoss(defender_Detail);

                    this.defenderCount++;

                    if (this.defenderCount == 1)
                    {
                        defender_Detail.line.SetVisible(false);
                    }
                    if (this.defenderCount % 2 == 0)
                    {
                        defender_Detail.bg.SetVisible(true);
                    }
                    this.componentDefender.addUIObject(defender_Detail);
                }
            }
        }

        this.componentDefender.AutoLayout();

        this.scrollView.addUIObject(this.componentDefHeader);

        this.scrollView.addUIObject(this.allianceWarDefenderSummary);

        this.scrollView.addUIObject(this.defenderUnderLine);
        this.scrollView.addUIObject(this.componentDefender);

        // The help button is added only when the report has a location id and none of the town
        // hall, defender-win or alliance-boss flags were set.
        if (g_data["lid"] != null && bTownHall == no && bDefenderWin == no && bAllianceBoss == no)
            this.scrollView.addUIObject(this.btnHelp);

        this.scrollView.AutoLayout();

        // Applied after AutoLayout so that layout doesn't overwrite the extra 15-pixel drop below
        // the defender rows.
        btnHelp.rect.y = btnHelp.rect.y + 15;

        return tmpArray.join(string.Empty);
    }

    bool CheckIsWorldBoss()
    {
        bool result = false;

        // Requires a header with a marchtype whose value is 16; a missing header or key yields
        // false.
        if (!(g_header == null) && !(g_header["marchtype"] == null) && fortress.Global.INT32(g_header["marchtype"]) == 16)
            result = true;

        return result;
    }

    void ModifyTitleForWorldBoss()
    {
        this.labelDefenderTitle.txt = fortress.Data.getArString("WorldBoss.BattleReportTitle");
    }

    /// <summary>
    /// Overwrites every text field except lostNume.
    /// </summary>
    void ModifyDefenderItemForWorldBoss(ReportTroopItem defender_Detail)
    {
        defender_Detail.survivedNum.txt = ("????????");
        defender_Detail.revivedNum.txt = ("????????");
        defender_Detail.foughtNum.txt = ("????????");
        defender_Detail.troopName.txt = ("??????");
    }

    /// <summary>
    /// setData itself never clears these containers. Without this call, rows from an earlier report
    /// stay in them and new rows are added after the old ones.
    /// </summary>
    public virtual void clearComponent()
    {
        this.componentAttacker.clearUIObject();
        this.componentDefender.clearUIObject();
    }
}
