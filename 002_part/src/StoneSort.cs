/*
 * Holds the ascending or descending state of an inventory sort and the button that flips it. Init
 * must run before clicks or Draw. It sets the button textures, registers the button with the
 * gesture manager and starts in ascending mode. Each click toggles the mode, swaps the textures
 * and fires OnSortChanged with no arguments, and the owner then reads SortFunction for the
 * comparer. Every comparer orders by id % 100 first and id / 100 second. The FTE variants first
 * split items by the sign of belongFteId.
 */
using System;

[Serializable()]
public class StoneSort
{
	public Button sequenceButton;

	/// <summary>
	/// Seeded with SortAcc by the constructor so it is non-null before Init; replaced on each click
	/// and on each SortFunction read.
	/// </summary>
	private Comparison<InventoryInfo> mCurrentSortFunction;
	/// <summary>
	/// True means ascending. It stays false until Init sets it, so reading SortFunction before Init
	/// yields the descending FTE comparer.
	/// </summary>
	private bool mIsAcc;

    public Boo.Lang.ICallable OnSortChanged;

	public StoneSort()
	{
		mCurrentSortFunction = new Comparison<InventoryInfo>(SortAcc);
	}

	public virtual void Init()
	{
		sequenceButton.Init();
		sequenceButton.mystyle.normal.background = TextureMgr.instance().LoadTexture(@"Sequence_button_high", TexturePath.BUTTON);
		sequenceButton.mystyle.active.background = TextureMgr.instance().LoadTexture(@"Sequence_button_high_down", TexturePath.BUTTON);
		mCurrentSortFunction = new Comparison<InventoryInfo>(SortAcc);

		sequenceButton.SetZOrder(2000);
		sequenceButton.SetName(@"seq");

		GestureManager.Instance().RegistTouchable(sequenceButton);
		mIsAcc = true;
	}

	/// <summary>
	/// Rebuilds the comparer from mIsAcc on every read and overwrites the one OnSequenceClick
	/// stored: ascending yields SortAccByFte, otherwise SortDesByFte.
	/// </summary>
	public virtual Comparison<InventoryInfo> SortFunction
	{
		get
		{
			if (!(mIsAcc))
			{
				if (this != null)
				{
					mCurrentSortFunction = new Comparison<InventoryInfo>(SortDesByFte);
				}
				else
				{
					mCurrentSortFunction = new Comparison<InventoryInfo>(SortDes);
				}
			}
			else
			{
				if (this != null)
				{
					mCurrentSortFunction = new Comparison<InventoryInfo>(SortAccByFte);
				}
				else
				{
					mCurrentSortFunction = new Comparison<InventoryInfo>(SortAcc);
				}
			}
			return mCurrentSortFunction;
		}
	}
	
	/// <summary>
	/// The toggle comes first so the textures and comparer below match the new mode; OnSortChanged
	/// fires only after both are updated.
	/// </summary>
	public virtual void OnSequenceClick()
	{
		mIsAcc = !(mIsAcc);
		if (!(mIsAcc))
		{
			mCurrentSortFunction = new Comparison<InventoryInfo>(SortDes);
			sequenceButton.mystyle.normal.background = TextureMgr.instance().LoadTexture(@"Sequence_button_Low", TexturePath.BUTTON);
			sequenceButton.mystyle.active.background = TextureMgr.instance().LoadTexture(@"Sequence_button_Low_down", TexturePath.BUTTON);
		}
		else
		{
			sequenceButton.mystyle.normal.background = TextureMgr.instance().LoadTexture(@"Sequence_button_high", TexturePath.BUTTON);
			sequenceButton.mystyle.active.background = TextureMgr.instance().LoadTexture(@"Sequence_button_high_down", TexturePath.BUTTON);
			mCurrentSortFunction = new Comparison<InventoryInfo>(SortAcc);
		}
		if (OnSortChanged != null)
			OnSortChanged.Call(new object[0]);
	}

	private int SortAcc(InventoryInfo item1, InventoryInfo item2)
	{
		return Sort(item1, item2, - 1);
	}

	private int SortDes(InventoryInfo item1, InventoryInfo item2)
	{
		return Sort(item1, item2, 1);
	}

	/// <summary>
	/// Returns negative when item1 should come first. With direction -1 (ascending), the smaller id
	/// % 100 wins, then the smaller id / 100. Ids 205 and 103 give 5 against 3, so the result is 1
	/// and 103 goes first. A null item1 returns direction, so nulls lead when ascending and trail
	/// when descending.
	/// </summary>
	private int Sort(InventoryInfo item1, InventoryInfo item2, int direction)
	{
		if (item1 == null)
		{
			return direction;
		}
		if (item2 == null)
		{
			return - 1 * direction;
		}

		var result = 0;

		var id1 = item1.id % 100;
		var id2 = item2.id % 100;

		if (id1 < id2)
		{
			result = direction;
		}
		else if (id1 > id2)
		{
            result = -1 * direction;
		}
		else
		{
			// Reached only on equal id % 100; equal levels too leave result at 0.
			var level1 = item1.id / 100;
			var level2 = item2.id / 100;

			if (level1 < level2)
			{
				result = direction;
			}
			else if (level1 > level2)
			{
				result = - 1 * direction;
			}
		}

		return result;
	}

	public virtual void Draw()
	{
		sequenceButton.Draw();
	}

	private bool IsUseFteSort()
	{
		var result = false;

		var items = MyItems.instance().GetList(MyItems.Category.TreasureItem);
        for (var i = 0; i < items.Count; i++)
        {
            var item = items[i] as InventoryInfo;
            if (item.belongFteId > 0)
            {
                result = true;
                break;
            }
        }

		return result;
	}

	private int SortAccByFte(InventoryInfo item1, InventoryInfo item2)
	{
		return SortByFte(item1, item2, - 1);
	}

	private int SortDesByFte(InventoryInfo item1, InventoryInfo item2)
	{
		return SortByFte(item1, item2, 1);
	}

	private int SortByFte(InventoryInfo item1, InventoryInfo item2, int direction)
	{
		if (item1 == null)
		{
			return direction;
		}
		if (item2 == null)
		{
			return - 1 * direction;
		}

		// A positive belongFteId sorts ahead of a negative one whatever the direction; a zero on
		// either side skips both checks and falls through to the id comparison.
		if (item1.belongFteId > 0 && item2.belongFteId < 0)
			return -1;

		if (item1.belongFteId < 0 && item2.belongFteId > 0)
			return 1;

		var result = 0;

		var id1 = item1.id % 100;
		var id2 = item2.id % 100;

		if (id1 < id2)
		{
			result = direction;
		}
		else if (id1 > id2)
		{
			result = - 1 * direction;
		}
		else
		{
			var level1 = item1.id / 100;
			var level2 = item2.id / 100;

			if (level1 < level2)
			{
				result = direction;
			}
			else if (level1 > level2)
			{
				result = - 1 * direction;
			}
		}

		return result;
	}
}
