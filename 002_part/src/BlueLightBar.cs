/*
 * Shows a payment progress bar. Init reads max and cur from the payment singleton's blue-light
 * data, then sets the title, a remaining-gems text ending in one of three random suffixes, and the
 * percent bar. Draw renders the four labels inside the object's rect. Update pulses the bar
 * thumb's alpha only while cur is zero.
 */
using UnityEngine;
using fortress;

[System.Serializable]
public class BlueLightBar : UIObject
{
	public Label l_title;
	public PercentBar p_percent;
	public Label l_percent;
	public Label l_img;

	private int max = 0;
	private int cur = 0;

	protected double dtime;
	public float toAlpha = 0.5f;

	public void Init(Payment.Notice notice)
	{
		int left = 0;
		max = (int)Payment.instance().blueLightData.max;
		cur = (int)Payment.instance().blueLightData.cur;
		// For example, max 100 and cur 40 give left 60, which is the number passed into the
		// "gems2go" text.
		left = max - cur;

		l_title.txt = Data.getArString("paymentLabel.blueLightContent");

		// Random.value runs from 0 to 1, so the product modulo 3 lies in [0,3). Flooring it and
		// adding one picks suffix 1, 2 or 3.
		int appendix = Mathf.FloorToInt(Random.value * 999 % 3) + 1;
		l_percent.txt = Data.getArString("paymentLabel.gems2go", (KArray)new int[] { left }) + " - " + Data.getArString("paymentLabel.gems2go_apd" + appendix);

		// With nothing earned yet, the bar is drawn full, but its thumb starts fully transparent
		// so that Update can fade it in and out.
		if (cur == 0)
		{
			p_percent.thumb.alphaEnable = true;
			p_percent.thumb.alpha = 0;
			p_percent.Init(max, max);
		}
		else
		{
			p_percent.thumb.alphaEnable = false;
			p_percent.thumb.alpha = 1;

			// Moves the shown value 5% of the way toward max. For example, max 100 and cur 40 give
			// floor(5 + 38) = 43. The stored cur is overwritten here.
			cur = Mathf.FloorToInt(0.05f * max + 0.95f * cur);
			p_percent.Init(cur, max);
		}
	}

	public override int Draw()
	{
		GUI.BeginGroup(rect);

		l_title.Draw();
		p_percent.Draw();
		l_percent.Draw();
		l_img.Draw();

		GUI.EndGroup();
		return 0;
	}

	public override void Update()
	{
		if (cur == 0)
		{
			dtime += Time.deltaTime;
			// Keeps dtime within a two-second cycle. Alpha rises to toAlpha over the first second,
			// then falls. With toAlpha 0.5, dtime 1.5 gives 0.25 and dtime 2 gives 0.
			while (dtime > 2)
				dtime -= 2;
			if (dtime <= 1)
				p_percent.thumb.alpha = (float)(dtime * toAlpha);
			else
				p_percent.thumb.alpha = (float)(toAlpha - (dtime - 1) / 2);
		}
	}

	public BlueLightBar()
	{
		toAlpha = 0.5f;
	}
}
