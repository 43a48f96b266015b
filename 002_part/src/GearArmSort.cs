/*
 * Chooses the comparer used to order Arm objects and lets the player flip its direction with a
 * button. SortFunction picks one of four comparers on every read, based on mIsAcc and on whether
 * any arm held by GearManager has a positive belongFteId. OnSequenceClick toggles that flag, swaps
 * the sort button textures and calls OnSortChanged so the owner can re-sort. Both comparers break
 * ties key by key and end on GDSID, so two arms compare equal only when that ID also matches.
 */
using Boo.Lang;
using UnityEngine;

[System.Serializable]
public class GearArmSort
{
    public Button sequenceButton;
    public Button sortButton;
    /// <summary>
    /// Holds the last comparer chosen. The SortFunction getter overwrites it from mIsAcc on every
    /// read, so values assigned in the constructor, Init or OnSequenceClick do not survive a read.
    /// </summary>
    private System.Comparison<Arm> mCurrentSortFunction;
    /// <summary>
    /// False selects the direction 1 comparers (highest values first) and true the direction -1
    /// ones; Init resets it to false.
    /// </summary>
    private bool mIsAcc = false;
    /// <summary>
    /// Called with an empty argument array after each direction toggle; it may be left null.
    /// </summary>
    public ICallable OnSortChanged;

    public GearArmSort()
    {
        mCurrentSortFunction = SortAcc;
    }

    public virtual void Init()
    {
        sequenceButton.Init();
        sequenceButton.SetZOrder(2000);
        sequenceButton.SetName("seq");
        GestureManager.Instance().RegistTouchable(sequenceButton);

        mCurrentSortFunction = SortAcc;
        mIsAcc = false;
    }

    public virtual void RemoveTouchable()
    {
        GestureManager.Instance().RemoveTouchable(sequenceButton);
    }

    /// <summary>
    /// IsUseFteSort scans the whole arm list on each read, so the choice between the plain and FTE
    /// comparers follows the current inventory.
    /// </summary>
    public virtual System.Comparison<Arm> SortFunction { get {
            if (mIsAcc)
            {
                if (IsUseFteSort())
                {
                    mCurrentSortFunction = SortAccByFte;
                }
                else
                {
                    mCurrentSortFunction = SortAcc;
                }
            }
            else
            {
                if (IsUseFteSort())
                {
                    mCurrentSortFunction = SortDesByFte;
                }
                else
                {
                    mCurrentSortFunction = SortDes;
                }
            }
            return mCurrentSortFunction;
        } 
    }

    public virtual void OnSequenceClick()
    {
        mIsAcc = !mIsAcc;
        if (mIsAcc)
        {
            sortButton.mystyle.normal.background = TextureMgr.instance().LoadTexture("rarebutton1", TexturePath.GEAR);
            sortButton.mystyle.active.background = TextureMgr.instance().LoadTexture("rarebutton1", TexturePath.GEAR);
            mCurrentSortFunction = SortAcc;
        }
        else
        {
            sortButton.mystyle.normal.background = TextureMgr.instance().LoadTexture("rarebutton2", TexturePath.GEAR);
            sortButton.mystyle.active.background = TextureMgr.instance().LoadTexture("rarebutton2", TexturePath.GEAR);
            mCurrentSortFunction = SortDes;
        }

        if (this.OnSortChanged != null)
            this.OnSortChanged.Call(new object[0]);
    }

    private int SortAcc(Arm item1, Arm item2)
    {
        return Sort(item1, item2, -1);
    }

    private int SortDes(Arm item1, Arm item2)
    {
        return Sort(item1, item2, 1);
    }

    /// <summary>
    /// Direction 1 puts higher values first and null arms last; -1 reverses both. Keys in order are
    /// pure arm rarity, skill level, total skill rarity, then GDSID. Example with direction 1:
    /// rarities 3 and 5 give Disc1 &lt; Disc2, which returns 1, so the rarity-5 arm sorts ahead.
    /// </summary>
    private int Sort(Arm arm1, Arm arm2, int direction)
    {
        if (arm1 == null)
            return direction;
        if (arm2 == null)
            return -1 * direction;

        int Disc1 = GearManager.Instance().GetPureArmRare(arm1.GDSID);
        int Disc2 = GearManager.Instance().GetPureArmRare(arm2.GDSID);
        if (Disc1 < Disc2)
            return direction;
        if (Disc1 > Disc2)
            return -1 * direction;

        int Ser1 = arm1.SkillLevel;
        int Ser2 = arm2.SkillLevel;
        if (Ser1 < Ser2)
            return direction;
        if (Ser1 > Ser2)
            return -1 * direction;

        int allDisc1 = GearManager.Instance().GetTotalSkillRare(arm1);
        int allDisc2 = GearManager.Instance().GetTotalSkillRare(arm2);
        if (allDisc1 < allDisc2)
            return (direction);
        if (allDisc1 > allDisc2)
            return -1 * direction;

        int dojo1 = arm1.GDSID;
        int dojo2 = arm2.GDSID;
        if (dojo1 < dojo2)
            return direction;
        if (dojo1 > dojo2)
            return -1 * direction;
        return 0;
    }

    public virtual void Draw()
    {
        sequenceButton.Draw();
        sortButton.Draw();
    }

    /// <summary>
    /// Becomes true as soon as one arm has a positive belongFteId; an empty list gives false.
    /// </summary>
    private bool IsUseFteSort()
    {
        bool result = false;
        System.Collections.Generic.List<Arm> arms = GearManager.Instance().GearWeaponry.GetArms();
        for (int i = 0; i < arms.Count; i++)
        {
            if (arms[i].belongFteId > 0)
            {
                result = true;
                break;
            }
        }
        return result;
    }

    private int SortAccByFte(Arm item1, Arm item2)
    {
        return SortByFte(item1, item2, -1);
    }

    private int SortDesByFte(Arm item1, Arm item2)
    {
        return SortByFte(item1, item2, 1);
    }

    /// <summary>
    /// The FTE split applies only when one id is positive and the other negative; a zero id falls
    /// through to StarLevel. With direction 1, an arm with belongFteId 3 against one with -1
    /// returns 1, so the FTE arm sorts after it. The remaining keys are star level, total arm
    /// rarity, then GDSID.
    /// </summary>
    private int SortByFte(Arm arm1, Arm arm2, int direction)
    {
        if (arm1 == null)
            return direction;
        else if (arm2 == null)
            return -1 * direction;
        else if ((arm1.belongFteId > 0) && (arm2.belongFteId < 0))
        {
            return direction;
        }
        else if ((arm2.belongFteId > 0) && (arm1.belongFteId < 0))
        {
            return -direction;
        }
        else if (arm1.StarLevel < arm2.StarLevel)
        {
            return direction;
        }
        else if (arm1.StarLevel > arm2.StarLevel)
        {
            return -1 * direction;
        }

        int totalDisc1 = GearManager.Instance().GetTotalArmRare(arm1);
        int totalDisc2 = GearManager.Instance().GetTotalArmRare(arm2);
        if (totalDisc1 < totalDisc2)
        {
            return direction;
        }
        else if (totalDisc1 > totalDisc2)
        {
            return -1 * direction;
        }

        int dojo1 = arm1.GDSID;
        int dojo2 = arm2.GDSID;
        if (dojo1 < dojo2)
            return direction;
        if (dojo1 > dojo2)
            return -1 * direction;
        return 0;
    }
}
