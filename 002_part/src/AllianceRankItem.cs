/*
 * One row of an alliance ranking list. It shows rank, name, office icon and two rank values,
 * frames the current user's own row, and turns a name click into a member action for the list's
 * handler.
 */
using System;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using Boo.Lang;
using UnityEngine;

[System.Serializable]
public class AllianceRankItem : ListItem
{
	public Label l_line ;
	public Label l_idx ;
	public Button btn_name ;
	public Label l_pos ;
	public Label l_rank1 ;
	public Label l_rank2 ;
	public Label l_frame ;
	
	private AllianceRankObj data;
	
	public override int Draw()
    {
        GUI.BeginGroup(this.rect);
        l_idx.Draw ();
        btn_name.Draw ();
        l_line.Draw();
        l_pos.Draw();
        l_rank1.Draw ();
        l_rank2.Draw ();
        l_frame.Draw ();
        GUI.EndGroup();
        return 0;
    }
    
    public override void Init ()
    {
        btn_name.OnClick = new System.Action<object>(onClick);
        l_pos.txt = string.Empty;
    }
    public override void SetRowData (object param)
    {
        data = param as AllianceRankObj ;
        btn_name.txt = data.Name ;
        // An empty icon name clears the background; otherwise the icon is loaded from the UI icon
        // folder by that name.
        string idx = Alliance.IconForAlliance(data.OfficeType);
		if (string.IsNullOrEmpty(idx))
        	l_pos.mystyle.normal.background = null ;
        else
        	l_pos.mystyle.normal.background = TextureMgr.instance().LoadTexture("Textures/UI/icon/" + idx) as Texture2D;
        l_rank1.txt = data.Rank1 ;
        l_rank2.txt = data.Rank2 ;
        l_idx.txt = data.Rank + "" ;
        // The frame highlights the row whose user id matches the current player's.
        l_frame.SetVisible ( ((fortress.Data)global::Datas.instance()).tvuid() == data.Tvuid);
    }
    
    /// <summary>
    /// Sends only the user id, wrapped in a member object, under the "alliance_memb_name" action
    /// when a handler is set.
    /// </summary>
    protected virtual void onClick(object clickParam)
    {
    	if(handlerDelegate != null){
    		AllianceMemberVO data = new AllianceMemberVO();
    		data.userId = this.data.Tvuid;
    		handlerDelegate.handleItemAction("alliance_memb_name", data);
    	}
    }
}
