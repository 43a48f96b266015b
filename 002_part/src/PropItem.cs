/*
 * Renders one row of a prop list: image, title and description, plus either a price with a
 * buy-and-use button or an owned count with use and buy buttons. SetRowData picks which set to
 * show from the row data, and Draw shows only that set. Awake routes all three buttons to
 * buttonHandler and tags each with its own action string.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class PropItem : ListItem
{
    public Label l_img;
    public Label l_title;
    public Label l_description;
    public Button st1_btn_buyuse;
    public Label st1_l_price;
    public Button st2_btn_use;
    public Label st2_l_num;
    public Button st2_btn_buy;
    /// <summary>
    /// 0 shows the price controls and 1 shows the count controls; only SetRowData sets it.
    /// </summary>
    protected int status;
    public PropItem()
    {
    }
    [NonSerialized]
    public static string ACTION_USE = "use";
    [NonSerialized]
    public static string ACTION_BUY_USE = "buyuse";
    [NonSerialized]
    public static string ACTION_BUY = "buy";
    public override void Awake()
    {
        base.Awake();
        st1_btn_buyuse.OnClick = buttonHandler;
        st2_btn_buy.OnClick = buttonHandler;
        st2_btn_use.OnClick = buttonHandler;
        // All three buttons share one handler, so this click param tells buttonHandler which
        // button fired.
        st1_btn_buyuse.clickParam = ACTION_BUY_USE;
        st2_btn_use.clickParam = ACTION_USE;
        st2_btn_buy.clickParam = ACTION_BUY;
    }
    public override int Draw()
    {
        // Child controls are drawn in coordinates relative to this row's rect.
        GUI.BeginGroup(rect);
        l_img.Draw();
        l_title.Draw();
        l_description.Draw();
        switch(status)
        {
            case 0:
            {
                st1_l_price.Draw();
                st1_btn_buyuse.Draw();
                break;
            }
            case 1:
            {
                st2_l_num.Draw();
                st2_btn_use.Draw();
                st2_btn_buy.Draw();
                break;
            }
        }
        GUI.EndGroup();
        return 0;
    }
    public virtual void buttonHandler(string param)
    {
        if(param == ACTION_BUY)
        {
            return;
        }
        if(param == ACTION_USE)
        {
            return;
        }
        if(param == ACTION_BUY_USE)
        {
        }
    }
    public override void SetRowData(object data)
    {
        PropVO dataObj = data as PropVO;
        l_title.txt = dataObj.name;
        l_description.txt = dataObj.description;
        // A positive count selects the owned layout, so propNum 3 shows "3"; zero or less shows
        // the price instead.
        if(dataObj.propNum > 0)
        {
            status = 1;
            // Adding the number to an empty string turns it into its text.
            st2_l_num.txt = RuntimeServices.op_Addition(string.Empty, (object)dataObj.propNum);
        }
        else
        {
            status = 0;
            st1_l_price.txt = RuntimeServices.op_Addition(string.Empty, (object)dataObj.price);
        }
    }
}
