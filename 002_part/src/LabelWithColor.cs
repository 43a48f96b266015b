using UnityEngine;
using System;
using fortress;

#if !UNITY_MAC	
	[Serializable]
	public class LabelWithColor : Label {
		public Material labelWithColorMat;
		public fortress.Views.Jewel.JewelIconSchemeList schemeList;
		private bool m_bEmpty;
		private bool m_bLock;
		private string emptyTexName;
		private string lockTexName;
		private string jewelBackName;

		public LabelWithColor () {
			emptyTexName = string.Empty;
			lockTexName = string.Empty;
			jewelBackName = string.Empty;
		}

		public virtual void SetEmpty(string name) {
			m_bEmpty = true;
			m_bLock = false;
			m_showRect = rect;
			emptyTexName = name;
		}

		public virtual void SetLocked (string name) {
			m_bLock = true;
			m_bEmpty = false;
			m_showRect = rect;
			lockTexName = name;
		}

		public virtual void SetJewelBackName (string backName) {
			jewelBackName = backName;
		}
		
		public virtual void Init (int iType) {
			base.Init();
			useTile = true;
			if (1 == iType) {
				tile.spt = TextureMgr.instance().JewelSpt();
				labelWithColorMat.mainTexture = tile.spt.texture;
			} else {
				tile.spt = TextureMgr.instance().JewelSptSmall();				
				labelWithColorMat.mainTexture = tile.spt.texture;
			}
			m_bEmpty = false;
			m_bLock = false;
		}
		
		public virtual void InitColor (int category, int level) {
			m_bEmpty = false;
			m_bLock = false;
			if (null != schemeList) {
				fortress.Views.Jewel.JewelIconScheme leScheme = schemeList.GetSchema(category, level);
				changedColor.frontColor = leScheme.frontColor;
				changedColor.middleColor = leScheme.middleColor;
				changedColor.backColor = leScheme.backColor;
				changedColor.frontTexName = leScheme.iconNameFront;
				changedColor.middleTexName = leScheme.iconNameMiddle;
				changedColor.backTexName = leScheme.iconNameBack;
				changedColor.texScale = leScheme.scale;
				
				changedColor.hasRune = leScheme.hasRune;
				changedColor.runeName = leScheme.iconNameRune;
				
				m_showRect.x = rect.x + rect.width * (1 - changedColor.texScale) / 2;
				m_showRect.y = rect.y + rect.height * (1 - changedColor.texScale) / 2;
				m_showRect.width = rect.width * changedColor.texScale;
				m_showRect.height = rect.height * changedColor.texScale;
			}
		}
		
		void DrawBackLabel () {				
			tile.JewelName = changedColor.backTexName;
			Color color = GUI.color;
			GUI.color = changedColor.backColor;
			tile.DrawJewel(m_showRect, labelWithColorMat, changedColor.backColor, false);
			GUI.color = color;
		}

		void DrawMiddleLabel () {				
			tile.JewelName = changedColor.middleTexName;
			Color color2 = GUI.color;
			GUI.color = changedColor.middleColor;
			tile.DrawJewel(m_showRect, labelWithColorMat, changedColor.middleColor, false);
			GUI.color = color2;
		}

		void DrawFrontLabel () {				
			tile.JewelName = changedColor.frontTexName;
			Color color3 = GUI.color;
			GUI.color = changedColor.frontColor;
			tile.DrawJewel(m_showRect, labelWithColorMat, changedColor.frontColor, false);
			GUI.color = color3;
		}

		void DrawRuneLabel () {
			if (changedColor.hasRune) {
				tile.JewelName = changedColor.runeName;
				Color color3 = GUI.color;
				GUI.color = Color.white;
				tile.DrawJewel(m_showRect, labelWithColorMat, Color.white, false);
				GUI.color = color3;	
			}			
		}
		
		void DrawLock () {
			if (lockTexName != string.Empty) {
				tile.JewelName = lockTexName;
				tile.DrawJewel(rect);		
			}
		}
		
		void DrawEmpty () {
			if (emptyTexName != string.Empty) {
				tile.JewelName = emptyTexName;
				tile.DrawJewel(rect);		
			}
		}
		
		void DrawJewelBack() {
			if (jewelBackName != string.Empty) {
				tile.JewelName = jewelBackName;
				tile.DrawJewel(rect);		
			}
		}
		
		public override int Draw () {
			if (visible == false) {
				return 0;
			}			
			if (useTile && (tile.spt != null)) {
				if (true == m_bLock) {
					DrawLock();
				} else if (true == m_bEmpty) {
					DrawEmpty();
				} else {
					DrawJewelBack();
					DrawBackLabel();
					DrawMiddleLabel();
					DrawFrontLabel();
					DrawRuneLabel();
				}
			}
			return 0;
		}
	}
#endif	
