/*
 * Renders one row of a level score list: a level name and a PVEScore counter. The counter first
 * shows the stored score, then counts to the new score half a second after the row data is set.
 * SetRowData loads a levelScore record, picks fonts and colours by its highlight flag, and
 * schedules addScore. Draw adds an optional dim separator line and, for highlighted rows, a
 * pulsing background.
 */
using System;
using UnityEngine;

[Serializable]
public class PVELevelScoreItem : ListItem
{
    public Label l_levelName;
	public PVEScore Score;
	
	public Label btLine;
	public Label lightBg;
	
	long initScore;
	long newScore;
	
	bool Hilight;
	float lightAlpha;
	bool showLine;
	levelScore data;
	
	public PVELevelScoreItem()
	{
	}
	
	public override void  Init()
	{
		Score.Init(PVEScore.Mode.txtNum);
		Score.InitOffset(50, 36, PVEScore.Mode.txtNum);
		initScore = 555;
	}
	
	public override void  SetRowData(System.Object _data)
	{
		data = _data as levelScore;
		initScore = (long)data.lScore;
		newScore = (long)data.newScore;
		Hilight = data.highlight;
		showLine = data.showLine;
		
        int type = data.CampaignType;
		l_levelName.txt = PVEManager.instance().GetLevelName(data.lId, type);
    	
		Score.setValue((ulong)initScore);
		// The count-up is delayed by 0.5 s so the old score is visible first.
		Invoke("addScore", 0.5f);

		lightAlpha = 0.6f;
		if(Hilight)
		{
			l_levelName.font = FontType.normalnumber;
			l_levelName.mystyle.normal.textColor = new Color(0xf4/(float)255, 0x87/(float)255, 0x44/(float)255, 1);
			Score.test2.mystyle.normal.textColor = new Color(0xff/(float)255, 0xa1/(float)255, 0x69/(float)255, 1);
		}
		else
		{
			l_levelName.font = FontType.normal;
			l_levelName.mystyle.normal.textColor = new Color(0xb3/(float)255, 0x6a/(float)255, 0x54/(float)255, 1);
			Score.test2.mystyle.normal.textColor = new Color(0xcc/(float)255, 0x88/(float)255, 0x64/(float)255, 1);
		}
	}
	
	void addScore()
	{
		Score.setScore((ulong)newScore);
		Score.Begin();
	}
	
	public override int Draw()
	{
		GUI.BeginGroup(rect);
		
		float nowBgA = GUI.color.a;
		if(showLine)
		{
			float alphaRate = 0.45f;
			// Scaling RGB by the current alpha dims the line to 45% while keeping the parent's
			// fade.
			GUI.color = new Color(nowBgA * alphaRate, nowBgA * alphaRate, nowBgA * alphaRate, nowBgA);
			btLine.Draw();
		}
		if(Hilight)
		{
			float alphaRate = 0;
			lightAlpha += 0.6f * Time.deltaTime;
			
			// lightAlpha cycles from 0.6 to 1.4 at 0.6 per second. The branches below fold it into
			// a brightness that falls from 1.0 to 0.6 and rises back, so 0.8 and 1.2 both give
			// 0.8.
			if(lightAlpha >= 1.4f)
				lightAlpha = 0.6f;
			if(lightAlpha <= 1.0f)
				alphaRate = 1.6f - lightAlpha;
			else if(lightAlpha >= 0.6f)
				alphaRate = lightAlpha - 0.4f;
			
			GUI.color = new Color(nowBgA * alphaRate, nowBgA * alphaRate, nowBgA * alphaRate, nowBgA);
			lightBg.Draw();
		}
		// Restores full brightness at the inherited alpha for the name and score.
		GUI.color = new Color(1,1,1,nowBgA);
		
		l_levelName.Draw();
		Score.Draw();
		
		GUI.EndGroup();

        return 0;
    }
    
    public override void Update() 
    {
        Score.Update();
    }
}
