/*
 * A popup holding one ArtifactItemDetail: pushing it sets the data, then sizes the popup and
 * centres it vertically in a 960-high space; closing it clears the detail and all exchange manager
 * state.
 */
using System;
using UnityEngine;
using Boo.Lang;

[Serializable()]
public class ArtifactPopup : PopMenu {
	public ArtifactItemDetail artifact;

	public override void Init() {
		base.Init();
		artifact.showInpop = true;
		artifact.Init();
	}

	public override void OnPush(object param) {
		base.OnPush(param);

		this.artifact.SetData(param);
		rect.height = artifact.rect.height + artifact.rect.y;
		rect.y = (960-rect.height)/2;
		resetLayout();
	}

	public override void DrawItem() {
		artifact.Draw();
	}

	public override void OnPopOver() {
		artifact.OnClear();
		GearExchangeMan.Instance().ClearAll();
	}
}
