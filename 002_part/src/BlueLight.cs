  /*
   * Shows a popup with progress toward a gem target read from Payment.instance().blueLightData,
   * plus a buy button that swaps this popup for the payment menu. Init sets the fixed texts and
   * icon once. OnPush reads max and cur each time the popup is shown and sets up the bar and
   * labels. Update pulses the bar thumb's alpha only while cur is zero, and DrawItem draws the
   * widgets in order.
   */
  using UnityEngine;

[System.Serializable]
public class BlueLight : PopMenu
{
    public Label l_title;
    public PercentBar p_percent;
    public Label l_percent;
    
    public Label l_img;
    public Label l_gem;
    public Label l_name;
    
    public Button btn_buy;
    int max;
    int cur;

    /// <summary>
    /// Seconds into the current 2-second pulse cycle, carried between frames by Update.
    /// </summary>
    double dtime = 0;

    public float toAlpha = 1.0f;

    public override void Init()
    {
        base.Init();
        
        l_img.useTile = true;
        l_img.tile.spt = TextureMgr.instance().ElseIconSpt();
        l_img.tile.name = "i10005";

        l_name.txt = Datas.getArString("paymentLabel.mysticalChest");

        btn_buy.txt = Datas.getArString("paymentLabel.buyNow");
        btn_buy.OnClick = openPayment;
    }

    public override void OnPush(object param)
    {
        int d = 0;

        max = (int)Payment.instance().blueLightData.max;
        cur = (int)Payment.instance().blueLightData.cur;
        // The remaining amount is taken from the raw values before cur is adjusted below, so both
        // labels show the true figure.
        d = max - cur;
		
		// With nothing gathered, the bar is drawn full but its thumb starts transparent and is
		// pulsed by Update.
		if(cur == 0)
		{
		    p_percent.thumb.alphaEnable = true;
		    p_percent.thumb.alpha = 0;
			p_percent.Init(max, max);
		}
		else
		{
		    p_percent.thumb.alphaEnable = false;
		    p_percent.thumb.alpha = 1;
		    
			// The displayed value leans 5% toward max so a small nonzero cur still shows on the
			// bar; e.g. max 100 and cur 40 give 5 + 38 = 43.
			cur = (int)(0.05f * max + 0.95f * cur);
			p_percent.Init(cur, max);
		}

        l_percent.txt = Datas.getArString("paymentLabel.gems2go", new int[]{d}) + string.Empty;

        l_title.txt = Datas.getArString("paymentLabel.blueLight_title", new int[]{d});
    }

    protected virtual void openPayment(object clickParam)
    {
        MenuMgr.getInstance().PopMenu("");
        MenuMgr.instance.PushPaymentMenu(4);
    }

    public override void DrawItem()
    {
        l_title.Draw();
        p_percent.Draw();
        l_percent.Draw();
        l_img.Draw();
        l_gem.Draw();
        l_name.Draw();
        btn_buy.Draw();
    }
    
    public override void Update()
    {
        if(cur == 0)
        {
            dtime += Time.deltaTime;
            
            // Wraps the timer into (0, 2]. With toAlpha 1, a timer of 0.5 gives alpha 0.5 and a
            // timer of 1.5 gives 1 - 0.25 = 0.75.
            while(dtime > 2)
            {
                dtime -= 2;
            }
            
            if(dtime <= 1)
            {
                p_percent.thumb.alpha = (float)(dtime * toAlpha);
            }
            else
            {
                p_percent.thumb.alpha = (float)(toAlpha - (dtime - 1)/ 2);
            }
        }
    }
}
