/*
 * Shows one row of the skill book list: the name coloured by rarity, the description, the owned
 * count and an icon, with the Use button disabled when none are owned. Press and drag on the Use
 * button are passed to the parent scroll view, so the list still scrolls when a drag starts on the
 * button. UseBook and OpenSkillInfo report this row's bookID to the delegates its owner assigns.
 */
using UnityEngine;
using fortress.Views.GeneralSkill.SkillLearning.VO;
using fortress.Views.Common;
using fortress.Views.GameCommonWidgets;

namespace fortress.Views.GeneralSkill.SkillLearning
{	
	public class SkillBookItem : NGUIScrollViewItem
	{		
		#region Fields
		[SerializeField]
		private UILabel lblName;			//Name of the skill book
		[SerializeField]
		private UILabel lblDesc;			//Description of the skill book
		[SerializeField]
		private UILabel lblOwn;			//Owned count of the skill book
		[SerializeField]
		private UIButton btnUse;			//Button to use the skill book
		/// <summary>
		/// Awake places the book icon under this label's object.
		/// </summary>
		[SerializeField]
		private UILabel parentLabel;
		[SerializeField]
		private UIDragScrollView uiDragScrollView;	//for moving the scrollview with button
		
		public GameObject itemIconPrefab;
		private SkillBookIcon mItemIcon;
		public System.Action<int> useDelegation;
		public System.Action<int> infoDelegation;
		#endregion
		
		#region Methods
		private void Awake()
		{
			GameObject go = NGUITools.AddChild(parentLabel.gameObject, itemIconPrefab);
			mItemIcon = go.GetComponent<SkillBookIcon>();
			
			InitBtnDrag();
		}
		
		/// <summary>
		/// Adds press and drag listeners to the Use button that forward to the scroll view
		/// referenced by uiDragScrollView.
		/// </summary>
		private void InitBtnDrag()
		{
			//for dragging the parent scrollview from the button
			UIEventListener.Get(btnUse.gameObject).onPress = delegate(GameObject go, bool pressed){
				// A press is forwarded only when the drag component is enabled and this row is
				// active. A drag only checks that the drag component is active.
				if (uiDragScrollView.scrollView != null && uiDragScrollView.enabled && NGUITools.GetActive(gameObject))
				{
					uiDragScrollView.scrollView.Press(pressed);
				}
			};
			
			UIEventListener.Get(btnUse.gameObject).onDrag = delegate(GameObject go, Vector2 delta){
				if (uiDragScrollView.scrollView != null && NGUITools.GetActive(uiDragScrollView))
				{
					uiDragScrollView.scrollView.Drag();
				}
			};
		}
		
		protected override void OnDataChanged()
		{
			//update view
			BookItemViewObject objScroolItemData = itemData as BookItemViewObject;

			lblName.color = Constant.GetRareColor(objScroolItemData.rare);
			
			lblName.text = objScroolItemData.bookName;
			lblDesc.text = objScroolItemData.bookDesc;
			// For example, an owned count of 3 gives the localized "Common.Owned" text followed by
			// ": 3".
			lblOwn.text = Data.getArString("Common.Owned") + ": " + objScroolItemData.ownNum;
			mItemIcon.Init(objScroolItemData.bookID);
			
			// Zero or negative counts disable the button both visually and for input.
			if (objScroolItemData.ownNum <= 0)
			{
				btnUse.SetState(UIButtonColor.State.Disabled, false);
				btnUse.isEnabled = false;
			}
			else
			{
				btnUse.SetState(UIButtonColor.State.Normal, false);
				btnUse.isEnabled = true;
			}
		}
		
		/// <summary>
		/// The bookID argument is not read; the bookID from the row's own item data is sent
		/// instead.
		/// </summary>
		public void UseBook(int bookID)
		{
			BookItemViewObject objScroolItemData = itemData as BookItemViewObject;
			if (useDelegation != null)
			{
				useDelegation(objScroolItemData.bookID);
			}
		}

		#region ButtonCallback
		/// <summary>
		/// Like UseBook, this sends the row's own bookID and ignores its argument.
		/// </summary>
		public void OpenSkillInfo(int bookID)
		{
			BookItemViewObject objScroolItemData = itemData as BookItemViewObject;
			if(infoDelegation != null)
				infoDelegation(objScroolItemData.bookID);
		}
		#endregion

		public override int CompareTo (NGUIScrollViewItem other)
		{
			return 0;
		}
		
		#endregion
	}
}
