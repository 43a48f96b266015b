/*
 * Connects an NGUI-based menu container to the Menu lifecycle. Pushing the menu activates it,
 * plays the modal open and passes the push parameter to the container; popping deactivates it and
 * tells the container to pop its pane. If the container is not assigned, it is looked up among the
 * child objects, and its close and buy buttons are wired in Init.
 */
using System;
using UnityEngine;

[System.Serializable]
public class KOMNGUIMenu : Menu
{
	public NGUIMenuContainer nGUIContainer;

	public override void Init()
	{
		if (this.nGUIContainer == null)
		{
			this.nGUIContainer = ((NGUIMenuContainer)this.gameObject.GetComponentInChildren(typeof(NGUIMenuContainer)));
		}
		if (this.nGUIContainer != null)
		{
			// Init runs on every push, so these handlers are assigned again each time; they
			// replace the previous handlers rather than add to them.
			this.nGUIContainer.closeBtnClick = delegate
			{
				this.close();
			};
			this.nGUIContainer.buyMiyinClick = delegate
			{
				MenuMgr.instance.PushPaymentMenu(1);
			};
		}
	}

	public override void PushDone()
	{
	}

	public override void OnPush(object param)
	{
		this.Active = true;
		this.PlayModalOpen();
		this.Init();
		if (this.nGUIContainer != null)
		{
			this.nGUIContainer.InitWithObject(param);
		}
	}

	public override void OnPop()
	{
		this.Active = false;
		if (this.nGUIContainer != null)
		{
			this.nGUIContainer.PopNGUIMenuPane();
		}
	}

	public override void OnPushOver()
	{
	}

	public virtual void RegistHideOverEvt(System.Action onPopOver)
	{
		if (this.nGUIContainer != null)
		{
			this.nGUIContainer.RegistHideNGUIMenuEndEvt(onPopOver);
		}
	}

	public override void OnPopOver()
	{
		if (this.nGUIContainer != null)
		{
			this.nGUIContainer.OnClear();
		}
	}

	public override bool OnBackButton()
	{
		// Returns false when there is no navigator or only one menu on its stack, which leaves
		// back handling to the caller; otherwise it pops one level and reports the event as
		// handled.
		if (object.ReferenceEquals(this.getmyNavigator(), null) || this.getmyNavigator().GetStackSize() <= 1)
		{
			return false;
		}
		this.getmyNavigator().pop();
		return true;
	}

	public override void handleNotification(string type, object body)
	{
	}

	public override void close()
	{
		MenuActionListener.GetInstance().OnMenuClose(this.menuName);
	}

	public override void SetDisabled(bool isDisable)
	{
		this.nGUIContainer.SetNGUIMenuDisabled(isDisable);
	}

	public override int Draw()
	{
		int result;
		if (!this.visible)
		{
			result = -1;
		}
		else
		{
			// While disabled, non-repaint events return 0 without drawing, but repaint events
			// still reach the container so the menu stays visible.
			if (this.disabled && Event.current.type != EventType.Repaint)
			{
				result = 0;
			}
			else
			{
				if (this.nGUIContainer != null)
				{
					if (!this.nGUIContainer.isVisible())
					{
						this.nGUIContainer.SetVisible(true);
					}
					this.nGUIContainer.Draw();
				}
				result = -1;
			}
		}
		return result;
	}

	public KOMNGUIMenu() : base()
	{
	}
}
