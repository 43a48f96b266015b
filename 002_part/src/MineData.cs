/*
 * Holds one world-map tile and fills itself from a server HashObject. The HashObject constructor
 * reads the id, coordinates and Self flag, then calls ParseData for the fixed tile fields, which
 * ends by calling UpdateData for owner, alliance, mining window, yield and rewards. UpdateData can
 * be called again on its own to refresh an existing tile, and both are virtual.
 */
using UnityEngine;
using System;
using fortress;

[Serializable]
public class MineData  {
	
	
	
	
	
	public int tileId;//int 唯一标识wildMap,从左下角到右下角数，主城32767为区域数的一半
	public int tileCate;//int 地块类型1.城市2.野地3.资源田4.联盟传送塔
	public string tileName;//String 名称
	public int xCoord;//int 当前区域X坐标
	public int yCoord;//int 当前区域Y坐标
	
	//以下是城市数据data{}
	public int tileType;//最右下角为0，从右到左，从下到上，1-1024  对应 1-16行列
	public int level;//int 城市等级
	public long totalRes;
	public long curRes;
	public bool isConquest;
	public string conquestPName;
	public bool destroyFlag;
	
	public int allianceId;//int 所属联盟的id
	
	
	//以下是玩家数据user{}
	public int uid;//int 玩家id
	public string uName;
	public int uRace;//玩家种族
	public long uMight;//long 玩家战斗力
	
	//以下是联盟数据
	public string alName;//所属联盟名字
	
	public int cityId;
	
	
	public long mST;
	public long mET;
	
	//产量
	public int tRs;
	public int rRs;
	public int myTRs;
	public int myMRs;
	
	public string glory;
	
	public UnityScript.Lang.Array rewardArr;
	
	public bool Self;
	
	/// <summary>
	/// Leaves every field at its default; like the other constructor it makes rewardArr non-null.
	/// </summary>
	public MineData(){
		rewardArr = new UnityScript.Lang.Array();
	}
	
	public MineData(HashObject _data)
    {
		rewardArr = new UnityScript.Lang.Array();
		
		tileId = Global.INT32(_data["tileId"]);
		xCoord = Global.INT32(_data["xCoord"]);
		yCoord = Global.INT32(_data["yCoord"]);
		// For example, x=12 and y=40 give l_12_t_40; UpdateData rebuilds the name the same way.
		tileName = "l_" + xCoord + "_t_" + yCoord;
        Self = Global.ToBool(_data["Self"]);
		ParseData(_data);
    }
	
	public virtual void ParseData(HashObject _data)
	{
        tileType = Global.INT32(_data["tileType"]);

        // Optional keys are read only when present, so a missing key keeps the field's current
        // value. tileType and tileLevel have no presence check.
        if( _data["tileCate"] != null)
            tileCate = Global.INT32(_data["tileCate"]);

        level = Global.INT32(_data["tileLevel"]);
        

        if( _data["tileAllianceId"] != null)
            allianceId = Global.INT32(_data["tileAllianceId"]);

        
        
        if( _data["tileUserId"] != null)
            uid = Global.INT32(_data["tileUserId"]);

        if( _data["tileRace"] != null)
            uRace = Global.INT32(_data["tileRace"]);
		UpdateData(_data);
		
	}
	
	public virtual void UpdateData(HashObject _data)
	{
		// The mi block is read first. Its i.aid and i.uid override the values from ParseData, but
		// tileUserId further down overrides uid again when present.
		if( _data["mi"] != null)
		{
			if( _data["mi"]["mST"] != null)
			{
				mST = Global.INT64(_data["mi"]["mST"]);
				mET = Global.INT64(_data["mi"]["mET"]);
				Global.Log(string.Format("{0}-----------mi  .mET :{1}",tileId,mET));
			}
			if( _data["mi"]["i"] != null)
			{
				allianceId = Global.INT32(_data["mi"]["i"]["aid"]);
				uid = Global.INT32(_data["mi"]["i"]["uid"]);
			}
			
		}
		
		if( _data["tileUserName"] != null)
			uName = _data["tileUserName"].Value.ToString();
		
		if( _data["tileAllianceName"] != null)
			alName = _data["tileAllianceName"].Value.ToString();
		
		if( _data["tileUserMight"] != null)
			uMight = Global.INT64(_data["tileUserMight"]);


		if( _data["tileRace"] != null)
			uRace = Global.INT32(_data["tileRace"]);

		if( _data["tileCityId"] != null)
		    cityId = Global.INT32(_data["tileCityId"]);

        if( _data["tileUserId"] != null)
            uid = Global.INT32(_data["tileUserId"]);

        tileName = "l_" + xCoord + "_t_" + yCoord;
		
        // Yield data comes from mi if present, otherwise from mRS. Both are read with the same c,
        // u and r layout.
        HashObject mRs = null;

        if(_data["mi"] != null)
            mRs = _data["mi"];
        else if(_data["mRS"] != null)
            mRs = _data["mRS"];

        if (mRs != null)
        {
            // Only the first key under c is used, and that same key selects the entry under u.
            var cityKey = _Global.GetObjectKeys(mRs["c"])[0] as string;
            tRs = Global.INT32(mRs["c"][cityKey]["tt"]);
            rRs = Global.INT32(mRs["c"][cityKey]["tr"]);
            if (mRs["u"] != null && mRs["u"][cityKey] != null && mRs["u"][cityKey]["ut"] != null)
            {
                myTRs = Global.INT32(mRs["u"][cityKey]["ut"]);
                myMRs = Global.INT32(mRs["u"][cityKey]["um"]);
            }
            else
            {
                // -1 marks that there is no per-user entry for this key, which is different from a
                // real zero.
                myTRs = -1;
                myMRs = -1;
            }
            // The list is rebuilt only when r exists, from keys Global.ap + 0 to 2, and missing
            // keys are skipped. Otherwise the previous list stays.
            if (mRs["r"] != null)
            {
                rewardArr = new UnityScript.Lang.Array();
                for (int i = 0; i < 3; ++i)
                    if (mRs["r"][Global.ap + i] != null)
                        rewardArr.Add(mRs["r"][Global.ap + i].Value);
            }
        }

        // These are applied last, so when both are present they override any mST and mET taken
        // from mi.
        if (_data["mST"] != null && _data["mET"] != null)
        {
            mST = Global.INT64(_data["mST"]);
            mET = Global.INT64(_data["mET"]);
        }
        if (_data["tileGlory"] != null)
            glory = _data["tileGlory"].Value.ToString();
		
	}
	
}
