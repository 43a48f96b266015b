/*
 * Shows a list of requirements in a scrolling panel with column headers and background labels, and
 * reports whether they are all met. Init must run first, because it prepares the row template, the
 * header text and an empty requirement list. showRequire then stores a new list, sets req_ok from
 * each entry's ok flag, sizes the panel to the row count and passes the list to the scroll.
 * CanBuy, TotalResourceNeed and Clear all work on that same stored list.
 */
using Boo.Lang;
using System;
using UnityEngine;
[Serializable]
public class RequireContent : UIObject
{
    public Label l_bg;
    public Label l_needTitle;
    public Label l_needNum;
    public Label l_have;
    public RequireItem requireItem;
    public ScrollList scroll;
    public bool req_ok;
    public SimpleLabel sbg_1;
    public SimpleLabel sbg_2;
    private UnityScript.Lang.Array requireMentItems;
    /// <summary>
    /// Row limit for the panel. Above it, resetPos caps the scroll height unless autoSize is set,
    /// and Update starts forwarding to the scroll.
    /// </summary>
    public int MAX_SHOW = 8;
    /// <summary>
    /// Row count taken from the last showRequire call that was given a non-null list.
    /// </summary>
    protected int sn;

    /// <summary>
    /// Stops at the first non-null entry that is neither ok nor able to buy. Null entries and an
    /// empty list count as met.
    /// </summary>
    public virtual bool CanBuy()
    {
        bool allMet = true;
        if (requireMentItems.length > 0)
        {
            Utility.Requirement item;
            var enumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(requireMentItems);
            while (enumerator.MoveNext())
            {
                object obj = enumerator.Current;
                item = (Utility.Requirement) (obj is Utility.Requirement ? obj : global::Boo.Lang.Runtime.RuntimeServices.Coerce(obj, typeof(Utility.Requirement)));
                if (!((item == null) || (item.ok || item.CanBuy())))
                {
                    allMet = false;
                    break;
                }
            }
        }
        return allMet;
    }

    public virtual int Cost()
    {
        return 0;
    }

    public override int Draw()
    {
        if (visible)
        {
            GUI.BeginGroup(rect);
            sbg_1.Draw();
            sbg_2.Draw();
            l_needTitle.Draw();
            l_needNum.Draw();
            l_have.Draw();
            scroll.Draw();
            l_bg.Draw();
            GUI.EndGroup();
        }
        return 0;
    }

    public virtual void ForceUpdate(bool force)
    {
        if (force)
        {
            scroll.Update();
        }
    }

    public override void Init()
    {
        requireItem.Init();
        requireMentItems = new UnityScript.Lang.Array();
        sbg_1.rect.width = this.rect.width - (sbg_1.rect.x * 2);
        sbg_2.rect.width = this.rect.width - (sbg_2.rect.x * 2);
        scroll.Init(requireItem);
        l_needTitle.txt = fortress.Data.getArString("Common.Type");
        l_needNum.txt = fortress.Data.getArString("Common.Required");
        l_have.txt = fortress.Data.getArString("Common.youOwn");
    }

    /// <summary>
    /// Example: with sn 12, MAX_SHOW 8 and autoSize false, the scroll is 8 row heights plus 20
    /// tall; with autoSize true it is 12 row heights plus 20. The panel height is the scroll's
    /// bottom after AutoLayout plus 6, and the background labels follow that height.
    /// </summary>
    private void resetPos(bool autoSize)
    {
        int shownRows = sn;
        if ((sn > MAX_SHOW) && !autoSize)
        {
            shownRows = MAX_SHOW;
        }
        scroll.rect.height = (shownRows * requireItem.rect.height) + 20f;
        scroll.AutoLayout();
        this.rect.height = (scroll.rect.y + scroll.rect.height) + 6f;
        l_bg.rect.width = this.rect.width;
        l_bg.rect.height = this.rect.height + 6;
        sbg_1.rect.height = this.rect.height;
    }

    public virtual void showRequire(UnityScript.Lang.Array requirements)
    {
        this.showRequire(requirements, false);
    }

    public virtual void showRequire(UnityScript.Lang.Array requirements, bool autoSize)
    {
        RequireContent content;
        bool flag2 = true;
        Utility.Requirement item = null;
        int index;
        // A null list is stored as an empty one so CanBuy, TotalResourceNeed and Clear still work.
        // The scroll is then left cleared, with no data and no resize.
        requireMentItems = requirements ?? new UnityScript.Lang.Array();
        scroll.Clear();
        scroll.Init(this.requireItem);
        if (requirements != null)
        {
            this.sn = requirements.length;
            this.req_ok = true;
            item = null;
            index = 0;
            // req_ok stays true only if each entry's ok is true, and the loop stops at the first
            // entry that is not. An empty list leaves req_ok true.
            while (index < sn)
            {
                item = requirements[index] as Utility.Requirement;
                if (item.ok != flag2)
                {
                    this.req_ok = false;
                    break;
                }
                index++;
            }
            content = this;
            content.resetPos(autoSize);
            scroll.SetData(requirements);
            scroll.ResetPos();
        }
    }

    public virtual int TotalResourceNeed()
    {
        float total = 0f;
        Utility.Requirement item;
        var enumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(requireMentItems);
        while (enumerator.MoveNext())
        {
            object obj = enumerator.Current;
            item = (Utility.Requirement) (obj is Utility.Requirement ? obj : global::Boo.Lang.Runtime.RuntimeServices.Coerce(obj, typeof(Utility.Requirement)));
            // Only type ids 0 to 4 and 7 add to the total. Entries of any other type are skipped.
            if (((((item.typeId == 0) || (item.typeId == 1)) || ((item.typeId == 2) || (item.typeId == 3))) || (item.typeId == 4)) || (item.typeId == 7))
            {
                total += item.Need();
                UnityScript.Lang.UnityRuntimeServices.Update(enumerator, item);
            }
        }
        // Rounds up, and a total of zero or less gives 0. For example, needs of 2.5 and 1.2 sum to
        // 3.7, which returns 4.
        return (int) (((total <= 0f) ? 0f : Mathf.Ceil(total)));
    }

    public override void Update()
    {
        // When there are no more rows than MAX_SHOW, the scroll is updated only through
        // ForceUpdate(true).
        if (this.sn > MAX_SHOW)
        {
            scroll.Update();
        }
    }

    public override void Clear()
    {
        scroll.Clear();
        // requireMentItems is created by Init or showRequire, so Clear needs one of them to have
        // run first.
        requireMentItems.clear();
    }

    public virtual bool Ok()
    {
        return req_ok;
    }
}
