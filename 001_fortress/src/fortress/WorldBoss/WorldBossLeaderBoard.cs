/*
 * Shows a paged world-boss ranking from clones of the cross-world or normal row template, picked
 * by isCrossWorld. SetRankInfoDatas stores records sorted by rank and starts a refresh; the page
 * buttons and the go-to box change currentPage and refresh again. A refresh destroys the shown
 * rows, waits for the frame's end, then clones rows for the page. A row's button reports its rank
 * to the RegisterRankItem callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using fortress.WorldBoss;
using fortress.WorldBoss.VO;
using System;

namespace fortress.WorldBoss
{
	public class WorldBossLeaderBoard : MonoBehaviour
	{
		public GameObject title_normal;
		public GameObject title_crossWorld;
		public WorldBossRankItem originRankItem_normal;
		public WorldBossRankItem originRankItem_crossWorld;
		public UIGrid grid;
		public bool isCrossWorld = true;
		public int maxItemCountInPage = 5;
		public int maxItemCountTotal = 100;
		public int currentPage = 1;
		public int totalPage = 1;
		public UILabel lbLastRefesh;
		public UILabel lbCurrentPage;
		public UILabel lbYourName;
		public UILabel lbYourScore;
		public UILabel lbYourRanking;
		public UIButton btnGotoFirstPages;
		public UIButton btnPreviousPage;
		public UIButton btnNextPage;
		public UIButton btnGotoLastPage;
		public UIInput inputPage;
		public UILabel lbScoreName;

		private List<WorldBossRankItem> managedItems = new List<WorldBossRankItem> ();
		private List<RankInfoData> allRankDatas;
		private Action<int> onClickRankItem;

		// Use this for initialization
		void Start ()
		{

		}

		internal void SetRankInfoDatas (List<RankInfoData> datas, int page, int totalPage)
		{
			allRankDatas = new List<RankInfoData> ();
			allRankDatas.AddRange (datas);
			allRankDatas.Sort (delegate(RankInfoData r1, RankInfoData r2) {
				return r1.rank.CompareTo (r2.rank);
			});
			// The next-page, last-page and go-to buttons count pages from this record count, while
			// the totalPage argument only bounds GetInputPage.
			maxItemCountTotal = allRankDatas.Count;
			currentPage = page;
			this.totalPage = totalPage;
			inputPage.value = page.ToString ();
			// A page still waiting for the frame's end gives way to this one (an attack's score asks for the
			// event's data and the ranking at once, and both answers may come in one frame).
			StopAllCoroutines ();
			StartCoroutine (RefreshCurrentPage ());
			// hh gives a 12-hour clock with no AM or PM mark.
			lbLastRefesh.text = DateTime.Now.ToString ("yyyy-MM-dd hh:mm:ss");
		}

		/// <summary>
		/// Shows the records as page 1 of 1.
		/// </summary>
		internal void SetRankInfoDatas (List<RankInfoData> datas)
		{
			SetRankInfoDatas (datas, 1, 1);
		}

		/// <summary>
		/// Builds rankCount made-up cross-world records with falling scores: rankCount 3 gives
		/// ranks 1 to 3 with scores 1000001, 1000000 and 999999.
		/// </summary>
		private void SetSimulateDatas (int rankCount)
		{
			isCrossWorld = true;
			CreateTitle (isCrossWorld, "738");
			
			WorldBossRankItem itemOrigin = GetOriginalRankItem ();	
			if (itemOrigin == null) {
				return;
			}
			maxItemCountTotal = rankCount;
			allRankDatas = new List<RankInfoData> ();
			for (int i = 0; i < rankCount; i++) {
				RankInfoData rankData = new RankInfoData ();
				rankData.rank = i + 1;
				rankData.score = (uint)(1000001 - i);
				rankData.playerName = "Player" + i;
				rankData.serverName = "HelloWorld";
				allRankDatas.Add (rankData);
			}
			currentPage = 1;
			StartCoroutine (RefreshCurrentPage ());
		}

		private WorldBossRankItem GetOriginalRankItem ()
		{
			WorldBossRankItem itemOrigin = null;
			if (isCrossWorld) {
				itemOrigin = originRankItem_crossWorld;
			} else {
				itemOrigin = originRankItem_normal;
			}
			return itemOrigin;
		}

		internal void CreateTitle (bool isCrossWorld, string scoreName)
		{
			title_crossWorld.gameObject.SetActive (isCrossWorld);
			title_normal.gameObject.SetActive (!isCrossWorld);
			if (isCrossWorld) {
				lbScoreName.text = scoreName;
			}
			
		}

		/// <summary>
		/// Clamps a typed page to 1..totalPage and falls back to currentPage when the box is
		/// missing or empty. Text that is not a whole number makes Convert.ToInt32 throw.
		/// </summary>
		internal int GetInputPage ()
		{
			int page = currentPage;
			int maxPage = totalPage;
			if (inputPage != null && inputPage.value.Length > 0) {
				page = Convert.ToInt32 (inputPage.value);
				if (page > maxPage) {
					page = maxPage;
				} else if (page < 1) {
					page = 1;
				}
			}
				
			return page;
		}

		public void GotoFirstPage ()
		{
			if (currentPage != 1) {
				currentPage = 1;
				StartCoroutine (RefreshCurrentPage ());
			}
		}

		public void GotoPreviousPage ()
		{
			if (currentPage > 1) {
				currentPage = Mathf.Max (currentPage - 1, 1);
				StartCoroutine (RefreshCurrentPage ());
			
			}
		}

		public void GotoNextPage ()
		{
			// Page count from the stored records: 23 records at 5 a page give ceil(4.6) = 5.
			int totalPages = Mathf.CeilToInt (maxItemCountTotal / (float)maxItemCountInPage);
			if (currentPage < totalPages) {
				currentPage = Mathf.Min (currentPage + 1, totalPages);
				StartCoroutine (RefreshCurrentPage ());
			}
		}

		public void GoToLastPage ()
		{
			int totalPages = Mathf.CeilToInt (maxItemCountTotal / (float)maxItemCountInPage);
			if (currentPage != totalPages) {
				currentPage = totalPages;
				StartCoroutine (RefreshCurrentPage ());
			}
		}

		private void ClearCurrentPage ()
		{
			// Unhooks each row's click handler, then queues the row for destruction, which Unity
			// carries out after the current update.
			for (int i = 0; i < managedItems.Count; i++) {
				UIEventListener.Get (managedItems [i].GetButtonObject ()).onClick = null;
				UnityEngine.Object.Destroy (managedItems [i].gameObject);
			}
			managedItems.Clear ();
		}

		/// <summary>
		/// A page past the end jumps to the last page and one below 1 to the first. The box is then
		/// rewritten with the page now current: with 23 records, typing 9 shows page 5. An empty
		/// box only redraws the label.
		/// </summary>
		public void OnGotoPageButtonClick ()
		{
			int page = currentPage;
			int totalPages = Mathf.CeilToInt (maxItemCountTotal / (float)maxItemCountInPage);
			if (inputPage != null) {
				if (inputPage.value.Length > 0) {
					page = Convert.ToInt32 (inputPage.value);
					if (page > totalPages) {
						page = totalPages;
						GoToLastPage ();
					} else if (page < 1) {
						page = 1;
						GotoFirstPage ();
					} else {
						if (currentPage != page) {
							currentPage = page;
							StartCoroutine (RefreshCurrentPage ());
						}
					}
					inputPage.value = currentPage.ToString ();
				} else {
					lbCurrentPage.text = currentPage.ToString ();
				}
			}
		}
	
		private IEnumerator RefreshCurrentPage ()
		{
			ClearCurrentPage ();
			// Destroyed rows are gone by the frame's end, so the new rows are added and
			// repositioned without the old ones still in the grid.
			yield return new WaitForEndOfFrame ();
			lbCurrentPage.text = currentPage.ToString ();
			CreateItemsByPage ();
		}

		/// <summary>
		/// An empty list or a missing template resets the label to page 1. The current page's records
		/// get a row each.
		/// </summary>
		private void CreateItemsByPage ()
		{
			WorldBossRankItem itemOrigin = GetOriginalRankItem ();	
			if (itemOrigin == null || allRankDatas.Count == 0) {
				currentPage = 1;
				lbCurrentPage.text = "1";
				return;
			}
			// Page 2 at 5 a page skips 5 records and takes the next 5.
			foreach (RankInfoData data in allRankDatas.Skip ((currentPage - 1) * maxItemCountInPage).Take (maxItemCountInPage)) {
				WorldBossRankItem item = UnityEngine.Object.Instantiate (itemOrigin) as WorldBossRankItem;
				UIEventListener.Get (item.GetButtonObject ()).onClick = InvokeClickItem;	
				// Re-parenting keeps the world transform, so local scale and position are reset
				// afterwards to fit the grid.
				item.transform.parent = grid.transform;
				item.SetData (data);
				item.transform.localScale = Vector3.one;
				item.transform.localPosition = Vector3.zero;
				managedItems.Add (item);
			}
			grid.Reposition ();
		}

		internal void RegisterRankItem (Action<int> action)
		{
			onClickRankItem = action;
		}

		private void InvokeClickItem (GameObject o)
		{
			// The clicked button must be a direct child of the row carrying WorldBossRankItem,
			// whose rank the callback receives.
			int rank = o.transform.parent.GetComponent<WorldBossRankItem> ().rank;
			if (onClickRankItem != null) {
				onClickRankItem (rank);
			}
		}


	}
}
