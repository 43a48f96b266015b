/*
 * Pane base that holds one sprite reference set in the Unity inspector.
 */
using UnityEngine;
using fortress.Views.Common;

namespace fortress.Payments {
	public class GemsNum : NGUIPaneBase {
		[SerializeField]
		public UISprite spr;
	}
}
