/*
 * Plain data for one sale notice, with a helper that formats the time left until EndTime.
 */
using UnityEngine;
using fortress;

[System.Serializable]
public class saleNotice
{
    public  int SaleId;
    public  string Title;
    public  int Sort;
    public  string WorldId;
    public  string Destination;
    public  string Detail;
    public  string Image;
    public  int Seconds;
    public  int EndTime;
    
    public  virtual string FormatTimeLeft()
    {
    	int remainTime = (int)(EndTime - GameMain.unixtime());
    	// Clamps expired notices to zero; e.g. EndTime 1000 at unixtime 1100 gives -100, shown as
    	// 0.
    	if(remainTime < 0)
    		remainTime = 0;
        return Global.timeFormatStrShort(remainTime);
    }
}
