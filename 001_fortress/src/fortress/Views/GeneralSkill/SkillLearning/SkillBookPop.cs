/*
 * Pop-up that lists the skill books the player owns, for applying one to a skill. InitWithObject
 * adds only books with a positive count, wires each row's use and info callbacks back here, and
 * shows the empty label when none were added. SetCurrentSkill stores the target skill so that
 * UseSkillBook can open either a plain confirmation or a replace warning. Confirming passes the
 * chosen book to useDelegation and hides the pane.
 */
using UnityEngine;
using fortress.Views.Common;
using fortress.Views.GeneralSkill.SkillLearning.VO;


namespace fortress.Views.GeneralSkill.SkillLearning
{
	public class SkillBookPop : NGUIPaneBase
	{
		#region Inspector Fields
		[SerializeField]
		NGUIScrollView itemView;
		[SerializeField]
		UILabel bookEmpty;
		public System.Action<int> useDelegation;
		public System.Action<int> infoDelegtion;

		#endregion

		#region Fields
		/// <summary>
		/// Counts the rows InitWithObject added; a nonzero count hides the empty label.
		/// </summary>
		private int bookNum;
		/// <summary>
		/// Holds the chosen book between opening the confirm dialog and pressing OK.
		/// </summary>
		private int skillBookID;
		private string mSkillName;
		private int mSkillLv;
		private Constant.GeneralSkillState curSkillID;
		#endregion

		public void InitWithObject(BookListViewObject vo)
		{
			if(null != vo)
			{
				if (itemView != null)
				{
					//Fill the list
					itemView.Clear();
					for (int i = 0; i < vo.bookList.Count; ++i)
					{
						BookItemViewObject bookVO = vo.bookList[i];
						
						// Skips books with a count of zero or less, so only owned books get a row.
						if (bookVO.ownNum <= 0)
							continue;
						
						GameObject go = itemView.AddAndReset(bookVO);
						SkillBookItem comp = go.GetComponent<SkillBookItem>();
						bookNum++;
						
						comp.useDelegation = UseSkillBook;
						comp.infoDelegation =  OpenSkillInfo;
					}
				}
				
				if(bookNum > 0)
				{
					NGUITools.SetActive(bookEmpty.gameObject, false);
				}
				else
				{
					NGUITools.SetActive(bookEmpty.gameObject, true);
				}
			}

		}

		public void SetCurrentSkill(string curSkillName, Constant.GeneralSkillState skillID,int skillLv)
		{
			mSkillLv = skillLv;
			mSkillName = curSkillName;
			curSkillID = skillID;
		}

		public void UseSkillBook(int bookID)
		{
			skillBookID = bookID;
			GameObject popUp = MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.ConfirmDialog, null);
			ConfirmDialogCS cs = popUp.GetComponent<ConfirmDialogCS>();
			string desc;
			// INVALID means the slot has no skill, so only the book name fills the confirm text.
			// Otherwise the replace text also gets the current skill's name and level. Book names
			// use the key "itemName.i" plus the id, for example "itemName.i5".
			if(curSkillID == Constant.GeneralSkillState.INVALID) 
			{
				desc = string.Format(NGUIMediator.GetLocalizedString("KSkill.SkillbookConfirm"),NGUIMediator.GetLocalizedString("itemName.i"+bookID));
			}
			else
			{
				desc = string.Format(NGUIMediator.GetLocalizedString("KSkill.SkillbookReplace"),NGUIMediator.GetLocalizedString("itemName.i"+bookID),mSkillName,mSkillLv);
			}
			cs.SetContent(desc);
			
			// CancelUse has no body, so cancelling leaves this pane and its stored choice
			// unchanged.
			cs.OkDelegation = OnUseSkillBook;
			cs.CancelDelegation = CancelUse;
		}
		                                        
                                               
		/// <summary>
		/// Calls useDelegation without a null check, so it must be set before a book is confirmed.
		/// </summary>
		public void OnUseSkillBook()
		{
			useDelegation(skillBookID);
			Hide();
		}
		
		public void CancelUse()
		{
		}

		public void OpenSkillInfo(int bookID)
		{
			infoDelegtion(bookID);
		}
	}
}
