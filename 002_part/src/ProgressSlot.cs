/*
 * Renders one queue item as a list row with a progress bar, title, speed-up button and up to three
 * star labels. Init binds the QueueItem, sets the bar range to endTime − startTime and writes a
 * first title. UpdateData rebuilds the title from the remaining time, lays out stars for prestige
 * buildings, and sizes the bar around the button. Draw feeds needed − timeRemaining into the bar.
 * Init must run before Draw, UpdateData or a click, because they read the element without null
 * checks.
 */
using System;
using UnityEngine;
using fortress;

[System.Serializable]
public class ProgressSlot : ListItem
{
	public ProgressBar progressBar;
	public int level;
	public string buildingName;
	public Label l_star1;
	public Label l_star2;
	public Label l_star3;
	private QueueItem element;
	private static int STAR_WIDTH = 25;
	private static int STAR_OFFSET = 14;
	public override void Awake()
	{
		base.Awake();
		this.btnSelect.OnClick = new UIObjectClickCallback(this.buttonHandler);
	}
	public override int Draw()
	{
		GUI.BeginGroup(this.rect);
		// The bar value is the elapsed part. For example, needed 600 and timeRemaining 150 give
		// 450.
		this.progressBar.SetCurValue((float)(this.element.needed - this.element.timeRemaining));
		this.progressBar.Draw();
		this.title.Draw();
		this.btnSelect.Draw();
		this.l_star1.Draw();
		this.l_star2.Draw();
		this.l_star3.Draw();
		GUI.EndGroup();
		return -1;
	}
	public override bool willBeRemoved()
	{
		// A row with no bound element, or one flagged willBeRemoveFromBar, counts as removable.
		bool removable = this.element == null;
		if (!removable)
		{
			removable = this.element.willBeRemoveFromBar;
		}
		return removable;
	}
	public override void UpdateData()
	{
		// Remaining time is truncated to whole seconds before formatting.
		int secondsLeft = (int)this.element.timeRemaining;
		// A non-empty titleStr takes precedence over every generated title and also skips the star
		// layout.
		if (!string.IsNullOrEmpty(this.element.titleStr))
		{
			if (this.element.showTime)
			{
				this.title.txt = this.element.titleStr + " " + Global.timeFormatStr((long)secondsLeft);
			}
			else
			{
				this.title.txt = this.element.titleStr;
			}
		}
		else
		{
			if (this.element.classType == QueueType.TrainningQueue || this.element.classType == QueueType.WallTrainingQueue)
			{
				// The classType tag must match the element's runtime type. Otherwise the as-cast
				// yields null and reading quant throws.
				object obj = this.element;
				int troopCount;
				if (this.element.classType == QueueType.TrainningQueue)
				{
					troopCount = (obj as Barracks.TrainInfo).quant;
				}
				else
				{
					troopCount = (obj as Walls.TrainInfo).quant;
				}
				this.title.txt = string.Concat(new object[]
				{
					this.element.itemName,
					" (",
					troopCount,
					")",
					" ",
					Global.timeFormatStr((long)secondsLeft)
				});
			}
			else if (this.level > 0)
			{
				// A positive level adds the localized level text. Level 0 or below shows only the
				// name and the time.
				this.title.txt = string.Concat(new object[]
				{
					this.buildingName,
					" (",
					Data.getArString("Common.Lv"),
					this.level,
					")",
					" ",
					Global.timeFormatStr((long)secondsLeft)
				});
			}
			else
			{
				this.title.txt = this.buildingName + " " + Global.timeFormatStr((long)secondsLeft);
			}
			// For building queues the title is rebuilt with the prestige-adjusted display level
			// from getPrestigeDataFromRealLv.
			if (this.element.classType == QueueType.BuildingQueue)
			{
				int itemType = this.element.itemType;
				HashObject prestigeDataFromRealLv = GDS_Building.instance().getPrestigeDataFromRealLv(itemType, this.level);
				int prestige = (int)prestigeDataFromRealLv["prestige"].Value;
				int displayLevel = (int)prestigeDataFromRealLv["level"].Value;
				if (prestige >= 1)
				{
					this.title.txt = string.Concat(new object[]
					{
						this.buildingName,
						" (",
						Data.getArString("Common.Lv"),
						displayLevel,
						")",
						" ",
						Global.timeFormatStr((long)secondsLeft)
					});
					// The title shifts right to make room for the stars, and the stars are placed
					// leftward from it. For prestige 2 the title x is 25 + 14 + 5 = 44; star1 sits
					// at 44 − its width − 5, and each further star sits 14 left of the previous
					// one.
					this.title.rect.x = (float)(ProgressSlot.STAR_WIDTH + (prestige - 1) * ProgressSlot.STAR_OFFSET + 5);
					this.l_star1.rect.x = this.title.rect.x - this.l_star1.rect.width - 5f;
					this.l_star2.rect.x = this.l_star1.rect.x - (float)ProgressSlot.STAR_OFFSET;
					this.l_star3.rect.x = this.l_star2.rect.x - (float)ProgressSlot.STAR_OFFSET;
				}
				else
				{
					this.title.rect.x = 5f;
				}
				// The number of visible stars equals prestige, capped at three.
				this.l_star1.SetVisible(prestige >= 1);
				this.l_star2.SetVisible(prestige >= 2);
				this.l_star3.SetVisible(prestige >= 3);
			}
		}
		this.btnSelect.SetVisible(this.element.showSpeedUp);
		// Without speed-up the bar spans the whole row. With it, the bar ends 2 px past the
		// button's x.
		if (!this.element.showSpeedUp)
		{
			this.progressBar.rect.width = this.rect.width;
			return;
		}
		this.progressBar.rect.width = this.btnSelect.rect.x + 2f;
	}
	public virtual void Init(QueueItem updateData)
	{
		this.element = updateData;
		this.buildingName = updateData.itemName;
		this.level = updateData.level;
		this.btnSelect.txt = Data.getArString("Common.Speedup");
		this.l_star1.mystyle.normal.background = TextureMgr.instance().LoadTexture("icon_quest_recommend", TexturePath.ICON);
		this.l_star2.mystyle.normal.background = TextureMgr.instance().LoadTexture("icon_quest_recommend", TexturePath.ICON);
		this.l_star3.mystyle.normal.background = TextureMgr.instance().LoadTexture("icon_quest_recommend", TexturePath.ICON);
		// Stars start hidden; UpdateData decides them from prestige.
		this.l_star1.SetVisible(false);
		this.l_star2.SetVisible(false);
		this.l_star3.SetVisible(false);
		long startTime = updateData.startTime;
		long endTime = updateData.endTime;
		// The bar range is 0 to the total duration, which matches the elapsed value Draw supplies.
		this.progressBar.Init(updateData, 0f, (float)(updateData.endTime - updateData.startTime));
		// This first title shows the total duration, not the remaining time. Only TrainningQueue
		// gets the troop-count form here; WallTrainingQueue uses the level form until UpdateData
		// runs.
		if (this.element.classType == QueueType.TrainningQueue)
		{
			object obj = updateData;
			this.title.txt = string.Concat(new object[]
			{
				updateData.itemName,
				" (",
				(obj as Barracks.TrainInfo).quant,
				")",
				" ",
				Global.timeFormatStr(endTime - startTime)
			});
		}
		else
		{
			this.title.txt = string.Concat(new object[]
			{
				updateData.itemName,
				" (",
				Data.getArString("MainChrome.LevelInfo_Title"),
				updateData.level,
				")",
				" ",
				Global.timeFormatStr(endTime - startTime)
			});
		}
		// A non-empty btnStr replaces the default localized speed-up text.
		if (!string.IsNullOrEmpty(updateData.btnStr))
		{
			this.btnSelect.txt = updateData.btnStr;
		}
	}
	public virtual void changeBackground(Texture2D _background)
	{
		// Unity's object truth test skips null or destroyed textures.
		if (_background)
		{
			this.progressBar.thumb.mystyle.normal.background = _background;
		}
	}
	protected virtual void buttonHandler(object clickParam)
	{
		if (this.element.showSpeedUp)
		{
			string btnAction = this.element.btnAction;
			// The "RECALL" action requires the element to be a MarchVO. Any other action opens
			// SpeedUpMenu with the element.
			if (btnAction == "RECALL")
			{
				MarchVO marchVO = this.element as MarchVO;
				RallyPoint.instance().recall(marchVO.marchId, marchVO.marchType, marchVO.cityId, null);
			}
			else
			{
				MenuMgr.instance.PushMenu("SpeedUpMenu", this.element, "trans_pop");
			}
		}
	}
}
