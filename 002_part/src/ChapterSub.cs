/*
 * Shows the map view of one chapter. It combines a paged scroll list of PVEMap items, three
 * drifting clouds drawn over a leading strip of the map, a leaderboard score button that fades out
 * on locked maps, and a back button. SetData loads the chapter's maps, sizes the cloud strip from
 * the first unlock index, and starts or fades in the clouds. Each Update advances the scroll,
 * re-sizes the cloud strip and moves it with the scroll offset, moves the clouds, and steps the
 * score button's fade state. Clear and OnPopOver both hide the clouds and empty the scroll list.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ChapterSub : UIObject {

	public Label subMenuTitle;
	public Label subMenuback;
	public Button score;
	public Label score_cup;
	public RotateUI lightBGtoRight;
	public ScrollList scroll;
	public PVEMapItem mapItem;
	public Button btnBack;

	/// <summary>
	/// Copied from the scroll offset on every Update, so the cloud group moves together with the
	/// map pages.
	/// </summary>
	private int baseCloudRectX;
	/// <summary>
	/// Set to initCIndex × 640, for example index 3 gives 1920, so the clouds cover that many
	/// 640-wide pages from the scroll origin.
	/// </summary>
	public int baseCloudRectW;
	private float startX;
	private float scrollstartX;
	private int initCIndex;
	private PVEChapter data;

	private btnLBState LBState;
	private float LBAlpha;

	private UnityScript.Lang.Array coulds;
	private bool canResetC;
	public PVECloud cloud1;
	public PVECloud cloud2;
	public PVECloud cloud3;
	private int windDir;
	/// <summary>
	/// Vertical band edges for the clouds. Band n runs from eages[n-1] to eages[n], which gives
	/// three bands: 130–300, 300–520 and 520–670.
	/// </summary>
	private int[] eages = new int[] { 130, 300, 520, 670 };

	public float miniSpeed;
	public float maxSpeed;

	/// <summary>
	/// Fade states of the score button: normal is fully shown, show fades in, disapear fades out,
	/// and invisible is hidden.
	/// </summary>
	private enum btnLBState
	{
		normal = 0,
		disapear = 1,
		show = 2,
		invisible = 3,
	}

	public override void Init()
	{
		coulds = new UnityScript.Lang.Array();
		cloud1.Init();
		cloud2.Init();
		cloud3.Init();
		coulds.Add(cloud1);
		coulds.Add(cloud2);
		coulds.Add(cloud3);

		DisableTouch(false);
		canResetC = false;
		// The integer Random.Range returns 1..99: an odd value gives -1 and an even value gives 1.
		// This sign sets the cloud speed direction and the side clouds spawn from.
		windDir = (Random.Range(1, 100) % 2 != 0) ? -1 : 1;

		scroll.Init(mapItem);
		scroll.SePingpongEnable(false);
		scroll.SeBlankEnable(false);

		btnBack.Init();
		score.OnClick = new System.Action(openLeaderBoard);
		btnBack.OnClick = new System.Action<object>(handleBack);

		LBState = btnLBState.normal;
		lightBGtoRight.InitSpeed(32f, 1);
	}

	public virtual void SetPage(int page)
	{
		// Jumps only when the page index lies within the loaded map list.
		if (scroll != null && scroll.GetDataLength() > 0 && page < scroll.GetDataLength())
		{
			scroll.SetToPage(page);
		}
	}

	private void openLeaderBoard()
	{
		PVEMap map = scroll.GetDataItem(scroll.GetCurentPage()) as PVEMap;
		// A fixed id is used when the current page holds no PVEMap.
		string mapId = (map == null) ? "100100" : string.Empty + map.Id;

		Hashtable param = new Hashtable();
		param.Add("curMapID", mapId);
		// Only CampaignType 1 is passed to the leaderboard as elite.
		param.Add("isElitePVE", data.CampaignType == 1);
		MenuMgr.instance.PushMenu("LeagueBoardMenu", param, "trans_pop");
	}

	public virtual void DisableTouch(bool param)
	{
		MenuMgr.instance.setRunningAnimation(param);
		disabled = param;
		scroll.SetDisabled(param);

		// Passing true also schedules enableTouch, after 4 s for period PVE chapters and 8 s
		// otherwise. Passing false re-enables at once, and any enableTouch already scheduled still
		// runs.
		if (param)
		{
			if (data != null && data.isPeriodPVE)
			{
				this.Invoke("enableTouch", 4f);
			}
			else
			{
				this.Invoke("enableTouch", 8f);
			}
		}
	}

	private void enableTouch()
	{
		disabled = false;
		MenuMgr.instance.setRunningAnimation(false);
		scroll.SetDisabled(false);
	}

	private void UpdateLBbtnState()
	{
		PVEMap map = scroll.GetDataItem(scroll.GetCurentPage()) as PVEMap;
		if (map != null)
		{
			// On a locked map this fixed rect is given to the scroll as its untouchable area; an
			// unlocked map clears it with an empty rect.
			Rect untouchRect = new Rect(162, 524, 300, 150);

			// A zero score shows a single space instead of "0".
			if ((int)map.score.newMapScore == 0)
			{
				score.txt = " ";
			}
			else
			{
				score.txt = string.Empty + fortress.Global.NumSimlify((long)map.score.newMapScore);
			}

			// Locked maps start a fade-out from normal or show, and unlocked maps start a fade-in
			// from invisible or disapear. This way a fade already in progress is not restarted.
			if (map.Locked)
			{
				UpdateUntouchArea(untouchRect);
				if (LBState == btnLBState.normal || LBState == btnLBState.show)
				{
					LBState = btnLBState.disapear;
				}
			}
			else
			{
				UpdateUntouchArea(new Rect(0, 0, 0, 0));
				if (LBState == btnLBState.invisible || LBState == btnLBState.disapear)
				{
					LBState = btnLBState.show;
				}
			}
		}

		// The button is re-enabled every frame; only the disapear state turns it off again.
		score.SetDisabled(false);

		switch (LBState)
		{
			case btnLBState.normal:
				LBAlpha = 1f;
				if (!score.visible)
				{
					score.SetVisible(true);
				}
				break;
			case btnLBState.show:
				if (!score.visible)
				{
					score.SetVisible(true);
				}
				if (LBAlpha < 1f)
				{
					// Alpha changes by deltaTime per frame, so a fade takes about one second. It
					// can overshoot slightly past 1 or below 0 before the state changes.
					LBAlpha += Time.deltaTime;
				}
				else
				{
					LBState = btnLBState.normal;
				}
				break;
			case btnLBState.disapear:
				score.SetDisabled(true);
				if (!score.visible)
				{
					score.SetVisible(true);
				}
				if (LBAlpha > 0)
				{
					LBAlpha -= Time.deltaTime;
				}
				else
				{
					LBState = btnLBState.invisible;
				}
				break;
			case btnLBState.invisible:
				if (score.visible)
				{
					score.SetVisible(false);
				}
				break;
		}

		// The cup and light follow the button's visibility, so they hide and show with it.
		score_cup.SetVisible(score.isVisible());
		lightBGtoRight.SetVisible(score.isVisible());
	}

	public override int Draw()
	{
		if (disabled && Event.current.type != EventType.Repaint)
		{
			return 0;
		}

		GUI.BeginGroup(rect);
		scroll.Draw();
		GUI.EndGroup();

		// The clouds are drawn after the scroll, in a group that starts at the scroll offset and
		// has baseCloudRectW width. This places them on top of the map and clips them to the cloud
		// strip.
		Rect cloudRect = new Rect(rect);
		cloudRect.x = baseCloudRectX;
		cloudRect.width = baseCloudRectW;
		GUI.BeginGroup(cloudRect);
		for (int i = 0; i < coulds.length; i++)
		{
			PVECloud cloud = coulds[i] as PVECloud;
			if (cloud != null)
			{
				cloud.Draw();
			}
		}
		GUI.EndGroup();

		GUI.BeginGroup(rect);
		// LBAlpha applies only to the score, light and cup. The previous alpha is restored before
		// the back button, so the back button never fades.
		float oldAlpha = GUI.color.a;
		Color color = GUI.color;
		color.a = LBAlpha;
		GUI.color = color;

		score.Draw();
		// The light effect is drawn only once the fade-in has completed.
		if (LBAlpha >= 1f)
		{
			lightBGtoRight.Draw();
		}
		score_cup.Draw();

		color = GUI.color;
		color.a = oldAlpha;
		GUI.color = color;

		btnBack.Draw();
		GUI.EndGroup();

		return 0;
	}

	public virtual int getbaseCRectX()
	{
		return baseCloudRectX;
	}

	public override void Update()
	{
		scroll.Update();
		// Runs after scroll.Update and before the offset is read, so the clouds use this frame's
		// width and offset.
		syncEage();
		baseCloudRectX = scroll.getOffset();
		UpdateClouds();
		UpdateLBbtnState();
		lightBGtoRight.Update();
	}

	public virtual void handleBack(object _data)
	{
		// Clouds vanish immediately. If no PVEMapMenu exists, the Mission menu is pushed instead.
		DisapearCloudsNow();

		PVEMapMenu mapMenu = MenuMgr.instance.getMenu("PVEMapMenu") as PVEMapMenu;
		if (mapMenu != null)
		{
			mapMenu.handleBack();
		}
		else
		{
			MenuMgr.instance.PushMenu("Mission", null, "trans_horiz");
		}
	}

	private void syncEage()
	{
		if (data != null)
		{
			initCIndex = data.getFirstUnlockIndex();
		}
		// When data is null, initCIndex keeps its last value, so the strip width stays unchanged.
		scrollstartX = 0;
		baseCloudRectW = initCIndex * 640;
	}

	public virtual void UpdateUntouchArea(Rect param)
	{
		scroll.setUnTouchArea(param);
	}

	public virtual void SetData(object _data)
	{
		data = _data as PVEChapter;
		if (data == null)
		{
			return;
		}

		scroll.SetData(data.PveMaps);
		scroll.ResetPos();
		syncEage();

		SoundMgr.instance().PlayMusic("KoCM_Map_Loop", true, true);

		// With an unlock index of 0 there is no strip, so clouds are skipped. InitClouds runs only
		// until canResetC becomes true; after that, later chapters only fade the existing clouds
		// in.
		if (initCIndex != 0)
		{
			if (!canResetC)
			{
				InitClouds();
			}
			fadeInClouds();
		}

		lightBGtoRight.Begin();
		lightBGtoRight.SetPeriod();

		if (data.CurrentMap == null)
		{
			Debug.Log("data.GetHashCode() " + data.GetHashCode());
		}
		else
		{
			// The view jumps to page unlockIndex − 1 only when that is above 0. For example, 3
			// gives page 2, while 0 or 1 leaves page 0 from ResetPos.
			int unlockIndex = data.getFirstUnlockIndex();
			if (unlockIndex - 1 > 0)
			{
				SetPage(unlockIndex - 1);
			}
		}
	}

	public virtual void UpdateData()
	{
		scroll.UpdateData();
	}

	private void hideCloudsAndClearScroll()
	{
		for (int i = 0; i < coulds.length; i++)
		{
			PVECloud cloud = coulds[i] as PVECloud;
			if (cloud != null)
			{
				cloud.setState(PVECloud.cloudState.invisible);
				cloud.SetVisible(false);
			}
		}

		if (scroll.items != null)
		{
			for (int i = scroll.items.length - 1; i >= 0; i--)
			{
				// Every row is cleared before the list itself, so each PVEMapItem releases what it
				// holds.
				PVEMapItem item = scroll.items[i] as PVEMapItem;
				item.Clear();
			}
		}

		scroll.Clear();
	}

	public override void Clear()
	{
		hideCloudsAndClearScroll();
	}

	public override void OnPopOver()
	{
		hideCloudsAndClearScroll();
	}

	public virtual bool canResetClouds()
	{
		return canResetC;
	}

	public virtual void resetLater()
	{
		// The integer Random.Range gives a delay of 2 to 9 whole seconds.
		this.Invoke("resetClouds", Random.Range(2, 10));
	}

	public virtual void DisapearCloudsNow()
	{
		for (int i = 0; i < coulds.length; i++)
		{
			PVECloud cloud = coulds[i] as PVECloud;
			cloud.SetVisible(false);
		}
	}

	public virtual void DisapearClouds()
	{
		for (int i = 0; i < coulds.length; i++)
		{
			PVECloud cloud = coulds[i] as PVECloud;
			cloud.setState(PVECloud.cloudState.disapear);
		}
		// Schedules a respawn 2 seconds after the fade-out starts.
		this.Invoke("resetClouds", 2f);
	}

	public virtual void resetClouds()
	{
		// Collects the indices of clouds not in normal state. posOrder takes the band of the last
		// normal cloud, so a new cloud goes into a different band.
		UnityScript.Lang.Array idleClouds = new UnityScript.Lang.Array();
		int posOrder = 1;
		int cloudIndex = 0;

		for (int i = 0; i < coulds.length; i++)
		{
			PVECloud cloud = coulds[i] as PVECloud;
			if (cloud.getState() != PVECloud.cloudState.normal)
			{
				idleClouds.Add(i);
			}
			else
			{
				posOrder = getPOrderByY(cloud.rect.y);
			}
		}

		// pick is 0 or 1. With one idle cloud, a pick of 1 spawns nothing this round.
		int pick = Random.Range(1, 10) % 2;
		if (idleClouds.length == 3)
		{
			// With all three clouds idle, two different clouds are spawned in two different bands.
			// Adding 1 or 2 modulo 3 never returns the same index.
			cloudIndex = Random.Range(1, 10) % 3;
			posOrder = Random.Range(1, 10) % 2 + 1;
			acitveCloud(cloudIndex, posOrder, 2);

			cloudIndex = (cloudIndex + Random.Range(1, 10) % 2 + 1) % 3;
			posOrder = (posOrder + Random.Range(1, 10) % 2 + 1) % 3;
			acitveCloud(cloudIndex, posOrder, 2);
		}
		else if (idleClouds.length >= 1 && pick < idleClouds.length)
		{
			cloudIndex = (int)idleClouds[pick];
			// For example, posOrder 2 gives 3 % 3 = 0, which acitveCloud maps to band 3, or 4 % 3
			// = 1. So the result is always a band other than posOrder.
			posOrder = (posOrder + Random.Range(1, 10) % 2 + 1) % 3;
			acitveCloud(cloudIndex, posOrder, 2);
		}

		for (int i = 0; i < coulds.length; i++)
		{
			PVECloud cloud = coulds[i] as PVECloud;
			// Any cloud still left in reset state is parked as invisible.
			if (cloud.getState() == PVECloud.cloudState.reset)
			{
				cloud.setState(PVECloud.cloudState.invisible);
			}
		}
	}

	private int getPOrderByY(float y)
	{
		// Returns the band containing y, so y = 400 gives 2. A value on a shared edge goes to the
		// lower band, and any y outside 130–670 falls back to band 1.
		for (int order = 1; order <= 3; order++)
		{
			if (order < eages.Length && y >= eages[order - 1] && y <= eages[order])
			{
				return order;
			}
		}
		return 1;
	}

	private void InitClouds()
	{
		// Starts cloud 2 in band 1 or 2, then cloud 0 or 1 in a different band. Mode 1 places both
		// clouds anywhere across the strip rather than offscreen.
		int cloudIndex = 2;
		int posOrder = Random.Range(1, 10) % 2 + 1;
		acitveCloud(cloudIndex, posOrder, 1);

		cloudIndex = (cloudIndex + Random.Range(1, 10) % 2 + 1) % 3;
		posOrder = (posOrder + Random.Range(1, 10) % 2 + 1) % 3;
		acitveCloud(cloudIndex, posOrder, 1);

		canResetC = true;
	}

	private void fadeInClouds()
	{
		for (int i = 0; i < coulds.length; i++)
		{
			PVECloud cloud = coulds[i] as PVECloud;
			// Every cloud starts at alpha 0, and only clouds that are not invisible are set to
			// firstShow.
			cloud.setAlpha(0f);
			if (cloud.getState() != PVECloud.cloudState.invisible)
			{
				cloud.setState(PVECloud.cloudState.firstShow);
			}
		}
	}

	/// <summary>
	/// Speed is 3–16 in the wind's direction. Mode 1 picks x between scrollstartX and width − 100.
	/// Mode 2 spawns outside the strip: 500 left of the start for rightward wind, or 100 past the
	/// right edge for leftward wind. y is an integer within the band's range.
	/// </summary>
	private void acitveCloud(int corder, int posOrder, int mode)
	{
		float speed;
		if (windDir == -1)
		{
			speed = Random.Range(-16f, -3f);
		}
		else
		{
			speed = Random.Range(3f, 16f);
		}

		// Maps the 0 produced by "% 3" to band 3 and anything above 3 to band 1, so eages indexing
		// stays within range.
		if (posOrder == 0)
		{
			posOrder = 3;
		}
		else if (posOrder > 3)
		{
			posOrder = 1;
		}

		Vector2 pos = Vector2.zero;
		if (mode == 1)
		{
			startX = (windDir != -1) ? scrollstartX : baseCloudRectW - 200;
			pos.x = Random.Range(scrollstartX, (float)(baseCloudRectW - 100));
		}
		else
		{
			startX = (windDir != -1) ? scrollstartX - 500 : baseCloudRectW + 100;
			pos.x = startX;
		}
		pos.y = Random.Range(eages[posOrder - 1], eages[posOrder]);

		PVECloud cloud = coulds[corder] as PVECloud;
		if (cloud != null)
		{
			cloud.parentCS = this;
			cloud.reset(pos, speed);
		}
	}

	private void UpdateClouds()
	{
		for (int i = 0; i < coulds.length; i++)
		{
			PVECloud cloud = coulds[i] as PVECloud;
			if (cloud != null)
			{
				cloud.Update();
			}
		}
	}
}
