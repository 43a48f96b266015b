/*
 * Renders one member row as a name, a might value and an "Assign" button over a divider line.
 * SetRowData stores the row's hash and fills the labels from it, and a button click passes that
 * same hash to the row's handler delegate.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Boo.Lang.Runtime;

[Serializable]
public class AllianceLeaveItem : ListItem
{
    public Label l_name;

    public Label l_might;

    public Texture2D line_texture;

    protected HashObject mdata;

    public override int Draw()
    {
        GUI.BeginGroup(rect);
        drawTexture(line_texture, 20f, 85f, 560f, 17f);
        l_name.Draw();
        l_might.Draw();
        btnSelect.Draw();
        GUI.EndGroup();
        return 0;
    }

    public override void SetRowData(object data)
    {
        mdata = data as HashObject;
        // Init runs on every bind, so the button text and click handler are set again for each
        // row.
        Init();
        Label obj = l_name;
        object value = mdata["displayName"].Value;
        if (!(value is string))
        {
            value = RuntimeServices.Coerce(value, typeof(string));
        }

        obj.txt = (string)value;
        // When the hash has no might entry, the might label's text is left as it was.
        if (mdata["might"] != null)
        {
            l_might.txt = mdata["might"].Value + string.Empty;
        }
    }

    public override void Init()
    {
        btnSelect.txt = "Assign";
        btnSelect.OnClick = onClick;
    }

    protected virtual void onClick(object obj)
    {
        if (handlerDelegate != null)
        {
            // The action string is empty, so the receiver can tell which member was chosen only
            // from the hash passed as the parameter.
            handlerDelegate.handleItemAction(string.Empty, mdata);
        }
    }
}
