/*
 * Reveals wholeText a character at a time in a label, then marks typing as done and calls
 * typeEndFunc with the element itself. startTyping resets the state. Update advances dtime and
 * calls updateTxt, which works out how many characters to show and ends when all are shown. flag
 * is 0 before a start, 1 while typing and 2 once ended.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable()]
public class TypingText : SimpleLabel
{
    public string wholeText;

    protected double dtime;
    protected Int32 txtLen;
    protected Int32 curIdx = 0;
    public Int32 numPerSec;
    public float totalTime = 0;
    protected Int32 flag = 0;

    public Boo.Lang.ICallable typeEndFunc;
    protected float delayTime;

    public TypingText()
    {
        // By default, typing starts 0.2 seconds after startTyping.
        delayTime = 0.2f;
    }

    public override void  Init()
    {
        this.font = FontType.NORMAL;
        TypingText tmpVar = this;
        tmpVar.Init((System.Object)null);
        numPerSec = 20;
    }

    public virtual void  Init(System.Object data)
    {
        base.Init();
    }

    public virtual void  startTyping()
    {
        dtime = -delayTime;
        curIdx = 0;
        if (!String.IsNullOrEmpty(wholeText))
        {
            txtLen = wholeText.Length;
        }
        else
        {
            txtLen = 0;
        }
        flag = 1;
    }

    public override void  Update()
    {
        if (flag == 1)
        {
            dtime += Time.deltaTime;
            this.updateTxt();

        }
    }

    protected virtual void  updateTxt()
    {
        // If both totalTime and numPerSec are zero, all text shows at once. If only totalTime is
        // zero, the count comes from numPerSec: 20 per second at dtime 0.5 gives 10. Otherwise the
        // text is spread over totalTime: totalTime 2, 30 characters and dtime 1 give 15.
        if (totalTime == 0 && numPerSec == 0)
        {
            curIdx = txtLen;
        }
        else if (totalTime == 0)
        {
            curIdx = (Int32)(this.dtime * numPerSec);
        }
        else
        {
            curIdx = (Int32)(this.dtime / totalTime * txtLen);
        }
        curIdx = curIdx <= txtLen ? curIdx : txtLen;
        // While the start delay still makes the count negative, the shown text is left as it was.
        if (curIdx < 0)
        {
            return ;
        }
        if (!String.IsNullOrEmpty(wholeText))
        {	
            txt = wholeText.Substring(0, (Int32)curIdx);
        }	
        // Empty text has length 0, so typing ends as soon as the count reaches 0.
        if (curIdx == txtLen)
        {
            this.endTyping();
        }
    }

    public virtual bool canEndType
    {
        get
        {
            return flag == 1;
        }

    }

    public virtual void  endTyping()
    {
        // The flag check makes endTyping run once, so a forced end and a natural end never both
        // fire the callback.
        if (flag == 1)
        {
            flag = 2;
            txt = wholeText;
            if ((object)typeEndFunc != null)
            {
                typeEndFunc.Call(new object[] { this });
            }
        }
    }
}
