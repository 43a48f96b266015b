/*
 * Input field whose _txt setter clears the field, including keyboard text, before assigning the
 * new value.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class TextField : InputText
{

    public override void ClearField()
    {
    	this.clearKeyboardTxt();
        txt = string.Empty;
    }

    public override string _txt
    {
        get
        {
            return txt;
        }
        set
        {
            ClearField();
            txt = value;
        }
    }
}
