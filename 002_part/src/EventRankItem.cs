/*
 * One row of an event leaderboard. SetRowData fills in rank, name with the alliance on a second
 * line, score and optional series points, then places the columns for a cross-world or a
 * single-world event. Clicking the row pushes EventRankAwardPreviewMenu with the same row record.
 * Init must run before drawing to build the button style and click handler.
 */
using UnityEngine;
using System;

using static fortress.Constant;
using fortress;
using fortress.eventCenter;

[System.Serializable]
public class EventRankItem : FullClickItem
{

	public Label lblRank;
	public Label lblName;
	public Label lblScore;
	public Label lblWorld;
    public Label lblSeriesPoint;
	
	private HashObject m_data;

    public override void Init()
	{
		// The default style is created when missing. Textures and 14-pixel borders are set only if
		// its active background is still empty, so an existing style is left unchanged.
		if(btnDefault.mystyle == null)
		{
			btnDefault.mystyle = new GUIStyle();
		}
		if(btnDefault.mystyle.active.background == null)
		{
			btnDefault.mystyle.normal.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/a_0_square");
			btnDefault.mystyle.active.background = (Texture2D)TextureMgr.instance().LoadTexture("Textures/UI/background/square_black");	
			btnDefault.mystyle.border.left = 14;
			btnDefault.mystyle.border.right = 14;
			btnDefault.mystyle.border.top = 14;
			btnDefault.mystyle.border.bottom = 14;
		}
		
		// The button is 5 shorter than the row.
		btnDefault.rect = new Rect(0, 0, rect.width, rect.height - 5);

		btnDefault.OnClick = new Action(PreViewReward);

	}

	public override void Update()
	{

	}

	public override void SetRowData(System.Object _data)
	{
		m_data = _data as HashObject;
		lblRank.txt = m_data["rank"].Value as string;
		lblName.txt = m_data["name"].Value as string;
		if(Global.GetString(m_data["allianceName"]) != string.Empty)
			lblName.txt = lblName.txt + "\n" + m_data["allianceName"].Value;
		// Score is read as a 64-bit value before formatting.
		lblScore.txt = Global.NumFormatSimlify(Global.INT64(m_data["score"]), 9);

        int seriesPoint = Global.INT32(m_data["seriesPoint"]);
        //There is no lblSeriesPoint control by default, test first
        if (lblSeriesPoint != null)
        {
            // Zero or negative series points leave the label empty.
            if (seriesPoint > 0)
                lblSeriesPoint.txt = string.Empty + seriesPoint;
            else
                lblSeriesPoint.txt = string.Empty;
        }

		// Cross Server
		EventCenterData currentEventCenterData = EventCenter.getInstance().GetCurrentEventCenterData();
		// A cross-world event shows the world column and shifts the other columns. Otherwise the
		// world column is hidden and rank, name and score use their default positions.
		if(currentEventCenterData != null && currentEventCenterData.isCrossWorld)
		{
            lblRank.rect.x = 8;
            lblName.rect.x = 96;
            lblWorld.rect.x = 270;

			if(Global.GetString(m_data["serverName"]) != string.Empty)
				lblWorld.txt = Global.GetString(m_data["serverName"]);
			else
				lblWorld.txt = string.Empty;
			lblScore.rect.x = 460;

            lblWorld.SetVisible(true);
		}
		else
		{
            lblRank.rect.x = 23;
            lblName.rect.x = 143;
			lblScore.rect.x = 430;

            lblWorld.SetVisible(false);
		}
	}
	
	public override int Draw()
	{
		UnityEngine.GUI.BeginGroup(rect);
		DrawDefaultBtn();
		lblRank.Draw();
		lblName.Draw();
		lblScore.Draw();
		lblWorld.Draw();
	    // lblSeriesPoint may be absent, so it is drawn only when set.
	    if (lblSeriesPoint != null)
	        lblSeriesPoint.Draw();
		line.Draw();
		
		
		UnityEngine.GUI.EndGroup();
		return 0;
	}

	public virtual void PreViewReward()
	{
		// The whole row record is passed on; the preview menu reads its reward, rank and glory
		// keys.
		MenuMgr.getInstance().PushMenu("EventRankAwardPreviewMenu", m_data,"trans_pop");
	}
}
