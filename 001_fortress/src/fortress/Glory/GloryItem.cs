/*
 * A scroll-view list item that shows one glory icon setting. When its data changes it reads
 * itemData as a GloryIconSettingVo, fills the title, a month-year time label worded by glory type,
 * the check box texture and the icon, and then shows or hides the check box. It copies the type,
 * id, index and both selection flags into its own fields. OnClick hands the data to onClicked only
 * while the check box is drawn.
 */
using System;
using fortress.Views.Common;

namespace fortress.Glory {

	public class GloryItem : NGUIScrollViewItem {

		[UnityEngine.SerializeField]
		public UISprite icon;
		
		[UnityEngine.SerializeField]
		public UILabel title;

		[UnityEngine.SerializeField]
		public UILabel time;

		[UnityEngine.SerializeField]
		public UITexture selected;

		[NonSerialized]
		public int gloryType;

		[NonSerialized]
		public bool isSelected;

		[NonSerialized]
		public int id;

		[NonSerialized]
		public int arrayIndex;

		[NonSerialized]
		public bool isDrawSelected;

		public Action<fortress.Models.Glory.GloryIconSettingVo> onClicked {
			get;
			set;
		}

		void Awake() {

			UIEventListener.Get(this.gameObject).onClick = delegate(UnityEngine.GameObject obj) {
			};
		}

		protected override void OnDataChanged() {

			fortress.Models.Glory.GloryIconSettingVo data = itemData as fortress.Models.Glory.GloryIconSettingVo;

			this.title.text = NGUIMediator.GetLocalizedString(data.gloryTitle);

			try {
				
				// startTime is read as seconds after the Unix epoch, so 86400 gives 2 January 1970
				// and str becomes "1-1970", with the month not zero-padded.
				DateTime startDate = new DateTime(1970, 1, 1);
				
				DateTime endDate = startDate.AddSeconds(data.startTime);
				
				string str = endDate.Month + "-" + endDate.Year;

				// These assignments come after AddSeconds, so if it throws they are skipped and
				// the fields keep their earlier values.
				gloryType = data.gloryType;
				id = data.id;
				arrayIndex = data.arrayIndex;

				// A gloryType other than 1, 2 or 3 leaves the time label with whatever text it had
				// before.
				switch (data.gloryType) {
					case 1:
						this.time.text = string.Format(Data.getArString("Glory.IconL7D"), str);
						break;
						
					case 2:
						this.time.text = string.Format(Data.getArString("Glory.IconIndividual"), str);
						break;
					case 3:
						this.time.text = string.Format(Data.getArString("Glory.IconAlliance"), str);
						break;
				};
				
			} catch (Exception) {
				// Any exception in the block, such as a startTime that AddSeconds cannot
				// represent, blanks the time label.
				this.time.text = string.Empty;
			}

			this.isSelected = data.isSelected;
			
			if (data.isSelected) {
				this.selected.mainTexture = TextureMgrCS.instance().LoadTexture("Textures/UI/decoration/check_box_1") as UnityEngine.Texture;
			} else {
				this.selected.mainTexture = TextureMgrCS.instance().LoadTexture("Textures/UI/decoration/check_box_2") as UnityEngine.Texture;
			}

			string spName = data.iconName;
			// If the sprite is not in the atlas, the icon keeps whatever sprite it showed before.
			if(IconSpriteManager.Instance.IsAtlasExist("Glory_Icons", spName)){
				IconSpriteManager.Instance.SetIconSprite(this.icon, TextureType.GLORY_ICONS, data.iconName);
			}

			isDrawSelected = data.isDrawSelected;
			
			if (data.isDrawSelected) {
				NGUITools.SetActive(this.selected.gameObject, true);
			} else {
				NGUITools.SetActive(this.selected.gameObject, false);
			}
		}

		public override int CompareTo(NGUIScrollViewItem other) {
			// Every pair of items compares as equal.
			return 0;
		}

		public void OnClick() {
			
			if (null != onClicked && this.isDrawSelected) {
				fortress.Models.Glory.GloryIconSettingVo data = itemData as fortress.Models.Glory.GloryIconSettingVo;
				// The item's own isSelected is written back into the shared data before the
				// callback.
				data.isSelected = isSelected;
				onClicked (data);
			}
		}
		
	}
}
