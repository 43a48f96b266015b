/*
 * Keeps one shared GearData object that holds gear-screen navigation state: previous and next menu
 * names, last selected tabs, an ordered arm list with a current index, and an ordered list of
 * knight IDs with a current index. Changing the current arm, its experience or the current knight
 * notifies registered UIObject listeners by reflection. It calls any public method named
 * OnCurrentArmChanged, OnExperenceChanged or OnCurrentKnightChanged with the old and new values,
 * and skips listeners that lack one. The arm list is filled through the Arms setter, which resets
 * the index to 0. The knight list comes from General.instance().GetGeneralIDs(), loaded by Init or
 * lazily on first use.
 */
using Boo.Lang;
using UnityEngine;
using System.Reflection;
using System;

[System.Serializable]
public class GearData
{
    private System.Collections.Generic.List<UIObject> armListeners;
    private string m_gearPreMenu;
    private string m_gearNextMenu;
    private string m_armPreMenu;

    //lastTab
    private int m_GearLastTab;
    private int m_ArmLastTab;
    private int m_BlackSmithLastTab;

    [NonSerialized]
    private static GearData sInstance = new GearData();

    public static GearData Instance()
    {
        return sInstance;
    }

    public GearData()
    {
        armListeners = new System.Collections.Generic.List<UIObject>();
        knightListeners = new System.Collections.Generic.List<UIObject>();
    }

    public virtual void Init()
    {
        SetKnightSequence();
    }

    public virtual int GearLastTab
    {
        get
        {
            return m_GearLastTab;
        }
        set
        {
            m_GearLastTab = value;
        }
    }

    public virtual int ArmLastTab
    {
        get
        {
            return m_ArmLastTab;
        }
        set
        {
            m_ArmLastTab = value;
        }
    }

    public virtual int BlackSmithLastTab
    {
        get
        {
            return m_BlackSmithLastTab;
        }
        set
        {
            m_BlackSmithLastTab = value;
        }
    }
    //end

    public virtual void SetGearPreMenu(string menu)
    {
        m_gearPreMenu = menu;
    }

    public virtual string GetGearPreMenu()
    {
        return m_gearPreMenu;
    }

    public virtual void SetGearNextMenu(string menu)
    {
        m_gearNextMenu = menu;
    }

    public virtual string GetGearNextMenu()
    {
        return m_gearNextMenu;
    }

    public virtual void SetArmPreMenu(string menu)
    {
        m_armPreMenu = menu;
    }

    public virtual string GetArmPreMenu()
    {
        return m_armPreMenu;
    }

    private Arm[] armSequence;
    private int armIndex;

    public virtual void AddArmListener(UIObject uiobject)
    {
        if (!armListeners.Contains(uiobject))
            armListeners.Add(uiobject);
    }

    public virtual void RemoveArmListener(UIObject uiobject)
    {
        armListeners.Remove(uiobject);
    }

    public virtual void ClearArmListener()
    {
        armListeners.Clear();
    }

    public virtual int Experence
    {
        get
        {
            if (CurrentArm == null)
                return 0;
            return CurrentArm.Experence;
        }
        // Listeners are notified before the value is stored, so during the callback
        // CurrentArm.Experence still holds the old value. Without a current arm the assignment is
        // ignored.
        set
        {
            if (CurrentArm == null)
                return;
            OnExperenceChanged(CurrentArm.Experence, value);
            CurrentArm.Experence = value;
        }
    }

    /// <summary>
    /// Does nothing for a null arm, a missing list or current arm, the current arm itself, or an
    /// arm not in the list. Otherwise it rebuilds the array without that entry and re-finds the
    /// current arm so armIndex still points at it. Example: in [A, B, C] with C current at index 2,
    /// removing A gives [B, C] and armIndex 1. With needUpdate the setter then fires OnArmChanged
    /// with C as both old and new.
    /// </summary>
    public virtual void RemoveArm(Arm arm, bool needUpdate)
    {
        if (arm == null)
            return;
        if (CurrentArm == null)
            return;
        if (CurrentArm == arm)
            return;
        if (armSequence == null)
            return;

        Arm current = CurrentArm;
        // Find returns the first match, so with duplicates only one entry is removed.
        int _index = this.Find(arm);
        if (_index == -1)
            return;
        Arm[] temp = armSequence;
        int count = 0;
        armSequence = new Arm[temp.Length - 1];
        for (int i = 0; i < temp.Length; i++)
        {
            if (i != _index)
                armSequence[count++] = temp[i];
        }

        _index = -1;
        for (int i = 0; i < this.armSequence.Length; i++)
        {
            if (current == armSequence[i])
            {
                _index = i;
                break;
            }
        }
        if (_index != -1)
            armIndex = _index;
        if (needUpdate)
            CurrentArmIndex = armIndex;
    }

    public virtual void RemoveArm(Arm arm)
    {
        RemoveArm(arm, true);
    }

    private int Find(Arm arm)
    {
        if (armSequence == null)
            return 0;
        for (int i = 0; i < armSequence.Length; i++)
        {
            if (arm == armSequence[i])
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Copies into a new UnityScript array; returns null when no arm list has been set.
    /// </summary>
    public virtual UnityScript.Lang.Array GetArmArray()
    {
        if (null == armSequence)
            return null;
        UnityScript.Lang.Array result = new UnityScript.Lang.Array(armSequence.Length);
        for (int i = 0; i < armSequence.Length; i++)
            result[i] = armSequence[i];
        return result;
    }

    /// <summary>
    /// Write-only. Null or an empty array leaves the existing list untouched. Otherwise the
    /// elements are copied into a new array, so later edits to the caller's array do not affect it,
    /// and the index resets to 0 without notifying listeners.
    /// </summary>
    public virtual object Arms
    {
        set
        {
            if (value == null)
                return;
            Arm[] arms = value as Arm[];
            if (arms.Length <= 0)
                return;
            armSequence = new Arm[arms.Length];
            for (int i = 0; i < armSequence.Length; i++)
                armSequence[i] = arms[i];
            armIndex = 0;
        }
    }

    public virtual int CurrentArmIndex
    {
        get
        {
            return armIndex;
        }
        // Out-of-range values, or a missing or invalid current state, are ignored silently. The
        // index changes before OnArmChanged runs, so listeners reading CurrentArm see the new arm.
        set
        {
            if (armSequence == null)
                return;
            if (armIndex < 0 || armIndex >= armSequence.Length)
                return;
            if (value < 0 || value >= armSequence.Length)
                return;
            Arm o = armSequence[armIndex];
            Arm n = armSequence[value];
            armIndex = value;
            OnArmChanged(o, n);
        }
    }

    public virtual Arm CurrentArm
    {
        get
        {
            if (armSequence == null)
                return null;
            return armSequence[armIndex];
        }
    }

    /// <summary>
    /// Skipped when the new arm is null; arguments are passed as old, then new.
    /// </summary>
    public virtual void OnArmChanged(Arm o, Arm n)
    {
        if (n == null)
            return;
        object[] ps = new Arm[2] { o, n };
        Action(ps, ("OnCurrentArmChanged"), armListeners);
    }

    public virtual void OnExperenceChanged(int o, int n)
    {
        object[] ps = new object[2] { o, n };
        Action(ps, ("OnExperenceChanged"), armListeners);
    }

    /// <summary>
    /// GetMethod finds public methods only, so a listener's handler must be public to be called.
    /// </summary>
    private void Action(object[] ps, string methodName, System.Collections.ICollection collection)
    {
        MethodInfo m = null;
        if (null == ps)
            ps = new object[0];
        foreach (object item in collection)
        {
            UIObject uiobject = item as UIObject;
            if (uiobject == null)
                continue;
            Type t = uiobject.GetType();
            m = t.GetMethod(methodName);
            if (m == null)
                continue;

            m.Invoke(uiobject, ps);
        }
    }

    /// <summary>
    /// A true result means only that a valid list and index existed, not that the index moved. At
    /// the last arm the setter rejects the increment and armIndex stays put, and likewise for
    /// ShiftPreviousArm at index 0.
    /// </summary>
    public virtual bool ShiftNextArm()
    {
        if (armSequence == null)
            return false;
        if (armIndex < 0 || armIndex >= armSequence.Length)
            return false;
        ++CurrentArmIndex;
        return true;
    }

    public virtual bool ShiftPreviousArm()
    {
        if (armSequence == null)
            return false;
        if (armIndex < 0 || armIndex >= armSequence.Length)
            return false;
        --CurrentArmIndex;
        return true;
    }

    /// <summary>
    /// Peeks at the neighbour without moving the index; returns null past either end.
    /// </summary>
    public virtual Arm NextArm
    {
        get
        {
            int index = armIndex + 1;
            if (armSequence == null || index < 0 || index >= armSequence.Length)
                return null;
            return armSequence[index];
        }
    }

    public virtual Arm PreviousArm
    {
        get
        {
            int index = armIndex - 1;
            if (armSequence == null || index < 0 || index >= armSequence.Length)
                return null;
            return armSequence[index];
        }
    }

    private System.Collections.Generic.List<UIObject> knightListeners;
    private int[] knightSequence;
    private int currentKnightIndex;

    /// <summary>
    /// Replaces the knight ID order but keeps currentKnightIndex, so that index may then name a
    /// different knight.
    /// </summary>
    public virtual void SetKnightSequence()
    {
        this.knightSequence = General.instance().GetGeneralIDs();
    }

    private int[] GetKnightSequence()
    {
        if (knightSequence == null)
        {
            SetKnightSequence();
        }
        return knightSequence;
    }

    public virtual void AddKnightListener(UIObject uiobject)
    {
        if (!knightListeners.Contains(uiobject))
            knightListeners.Add(uiobject);
    }

    public virtual void RemoveKnightListener(UIObject uiobject)
    {
        knightListeners.Remove(uiobject);
    }

    public virtual void ClearKnightListener()
    {
        knightListeners.Clear();
    }

    /// <summary>
    /// Resolves the stored ID through GearManager's knight collection; an index outside the ID list
    /// gives null.
    /// </summary>
    public virtual Knight CurrentKnight
    {
        get
        {
            int index = currentKnightIndex;
            if (index < 0 || index >= GetKnightSequence().Length)
                return null;
            return GearManager.Instance().GearKnights.GetKnight(GetKnightSequence()[index]);
        }
        // A knight whose ID is not in the sequence is ignored. Otherwise selection goes through
        // SetCurrentIndex, which notifies listeners.
        set
        {
            if (value == null)
                return;
            Knight knight = value as Knight;
            //knight value is not an instance of knight, do nothing
            if (knight == null)
                return;
            int cKnightID = knight.KnightID;
            int index = global::fortress.Global.IndexOf(GetKnightSequence(), cKnightID);
            if (index < 0)
                return;
            SetCurrentIndex(index);
        }
    }

    /// <summary>
    /// Unlike arm changes, listeners are called even when the old or new knight is null.
    /// </summary>
    public virtual void OnKnightChanged(Knight o, Knight n)
    {
        MethodInfo m = null;
        object[] ps = new Knight[2] { o, n };
        foreach (object item in knightListeners)
        {
            UIObject uiobject = item as UIObject;
            Type t = uiobject.GetType();
            m = t.GetMethod(("OnCurrentKnightChanged"));
            if (m == null)
                continue;

            m.Invoke(uiobject, ps);
        }
    }

    /// <summary>
    /// An ID not in the sequence falls back to the first knight, at index 0.
    /// </summary>
    public virtual void SetCurrentKnightID(int id)
    {
        int index = global::fortress.Global.IndexOf(GetKnightSequence(), id);
        if (index == -1)
            index = 0;
        SetCurrentIndex(index);
    }

    //set current knight by index
    public virtual bool SetCurrentIndex(int index)
    {
        // The old knight is read before the index changes and the new one after, and listeners are
        // told even when the index is unchanged. A missing list or an out-of-range index returns
        // false and leaves the state untouched.
        if (null == GetKnightSequence())
            return false;
        if (index < 0 || index >= GetKnightSequence().Length)
            return false;
        Knight o = CurrentKnight;
        currentKnightIndex = index;
        Knight n = CurrentKnight;
        OnKnightChanged(o, n);
        return true;
    }

    /// <summary>
    /// SetCurrentIndex does the bounds check, so at the last knight this returns false and nothing
    /// moves.
    /// </summary>
    public virtual bool ShiftNextKnight()
    {
        if (currentKnightIndex >= GetKnightSequence().Length)
            return false;
        return SetCurrentIndex(currentKnightIndex + 1);
    }

    public virtual bool ShiftPreviousKnight()
    {
        if (currentKnightIndex < 0)
            return false;
        return SetCurrentIndex(currentKnightIndex - 1);
    }

    /// <summary>
    /// Looks up the neighbouring knight without changing the current index; returns null past
    /// either end.
    /// </summary>
    public virtual Knight NextKnight
    {
        get
        {
            int index = currentKnightIndex + 1;
            if (index < 0 || index >= GetKnightSequence().Length)
                return null;
            return GearManager.Instance().GearKnights.GetKnight(GetKnightSequence()[index]);
        }
    }

    public virtual Knight PreviousKnight
    {
        get
        {
            int index = currentKnightIndex - 1;
            if (index < 0 || index >= GetKnightSequence().Length)
                return null;
            return GearManager.Instance().GearKnights.GetKnight(GetKnightSequence()[index]);
        }
    }
}
