/*
 * Renders one row of the embassy's encamped-allies list. SetRowData fills the labels from an
 * Embassy.EncampedAlliesInfo record and sets the button to open a mail composer addressed to that
 * ally, and Draw paints the row's widgets inside its own rect.
 */
using System;
using System.Collections;
using fortress;
using UnityEngine;
using UnityScript.Lang;
[Serializable]
public class AllianceTroopItem : ListItem
{
	public Label bgLabel;
	public Label nameLabel;
	public Label raceLabel;
	public AllianceTroopItem()
	{
	}

	public override void SetRowData(object data)
	{
		Embassy.EncampedAlliesInfo encampedAlliesInfo = data as Embassy.EncampedAlliesInfo;
		this.nameLabel.txt = encampedAlliesInfo.allyName;
		// Upkeep is shortened by Global.NumSimlify2 and followed by a resource name whose key is
		// built as "ResourceName." plus Global.RESOURCES plus "1".
		this.title.txt = Data.getArString("Common.UpKeep") + ": " + Global.NumSimlify2((long)encampedAlliesInfo.upkeep) + " " + Data.getArString(string.Format("ResourceName.{0}1", Global.RESOURCES));
		this.description.txt = Data.getArString("Embassy.SentFrom") + ": (" + encampedAlliesInfo.x + ", " + encampedAlliesInfo.y + ")";
		this.raceLabel.mystyle.normal.background = TextureConfig.instance().LoadLocalRaceTexture("icon_Race40", encampedAlliesInfo.raceId);
		this.btnSelect.txt = Data.getArString("Common.Message");
		this.btnSelect.clickParam = data;
		// The handler captures the local record, so the mail is addressed to the ally from the
		// most recent SetRowData call on this row.
		this.btnSelect.OnClick = new Action<object>(delegate(object param)
		{
			Hashtable mailParams = new Hashtable();
			mailParams.Add("subMenu", "compose");
			mailParams.Add("name", encampedAlliesInfo.allyName);
			MenuMgr.instance.PushMenu("EmailMenu", mailParams);
		});
	}

	public override int Draw()
	{
		// Widgets inside the group paint in call order, so bgLabel comes first and everything else
		// draws over it.
		GUI.BeginGroup(this.rect);
		this.bgLabel.Draw();
		this.nameLabel.Draw();
		this.title.Draw();
		this.description.Draw();
		this.raceLabel.Draw();
		if (this.btnSelect)
		{
			this.btnSelect.Draw();
		}
		GUI.EndGroup();
		return -1;
	}
}
