/*
 * One row of the reinforcement list, showing a reinforcing player's race icon, name and source
 * coordinates; clicking its message button passes the row itself to messageDelegate.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using fortress.Controllers.AllianceWar;
using fortress.Models.AllianceWar;
using fortress.Views.Common;

namespace fortress.Views.AllianceWar
{
	public class ItemAllianceReinforce:NGUIItem
	{
		public UILabel playerNameLab;
		public UILabel sentFromCoordLab;
		public NGUITextureButton messageBtn;
		public UITexture raceIconTex;
		
		public Action<ItemAllianceReinforce> messageDelegate;
		
		private String mPlayerName;
		
		public static String ResPath="Prefabs/NGUI/AllianceWar/WarInfo/WarInfoPane/BaseStatus/Reinforce/ItemAllianceReinforce";
		public  int PlayerUsrId{get;private set;}
		/// <summary>
		/// Setting the name also writes it to the label, so the stored and displayed names stay
		/// equal.
		/// </summary>
		public 	String PlayerName{
			get{
				return mPlayerName;
			}
			private set{
				mPlayerName=playerNameLab.text=value;
			}
		}
		
		private void OnMessageBtn()
		{
			if( null != messageDelegate )
			{
				messageDelegate( this );
			}
		}
		
		void Awake()
		{
			messageBtn.onClick = new List<EventDelegate>()
			{
				new EventDelegate( OnMessageBtn ),	
			};
		}
		
		/// <summary>
		/// The race icon is looked up by appending the race value to a fixed name prefix.
		/// </summary>
		public void Init( AlliWarDataClass.AlliReinForceData data )
		{
			raceIconTex.mainTexture = TextureMgrCS.instance().LoadLocalTexture ("icon_Race40_" + data.fromRace, TextureType.RACE_DIFF) as Texture;

			PlayerName=data.fromPlayerName;
			PlayerUsrId = data.fromPlayerId;
			
			sentFromCoordLab.text = String.Format(NGUIMediator.GetLocalizedString("Allw.SentFrom")+":({0}, {1})", data.fromXCoord,data.fromYCoord);
		}
	}
}
