/*
 * Popup for buying extra alliance attack counts. Init wires the buy button to OnBuyAlliAttackCnt,
 * and DrawItem renders the discount header first, then the labels and the button.
 */
using System;
using fortress;
using UnityEngine;

[Serializable]
public class BuyAlliAttackCntMenu : PopMenu
{
    public Label descLab;
    public Label priceLab;
    public Label oldPriceLab;
    public Label priceEraseLab;
    public Label discountTimeLab;
    public ComposedUIObj decoComposeUI;//折扣title
    public Button buyAndUseBtn;
    
    public override void DrawItem()
    {
        decoComposeUI.Draw();
        descLab.Draw();
        priceLab.Draw();
        oldPriceLab.Draw();
        priceEraseLab.Draw();
        discountTimeLab.Draw();
        buyAndUseBtn.Draw();
    }
    
    public override void Init()
    {
        base.Init();
        buyAndUseBtn.OnClick = OnBuyAlliAttackCnt;
    }

    public virtual void OnBuyAlliAttackCnt()
    {
        ConfirmDialog confirmDialog = MenuMgr.getInstance().getConfirmDialog();
        // The shared confirm dialog gets Cancel and Buy labels and is set not closable, so the
        // player has to answer through its buttons.
        confirmDialog.setButtonText("Cancel", "Buy");
        confirmDialog.SetCloseAble(false);
        MenuMgr.getInstance().PushConfirmDialog(Data.getArString("Error.err_3001"),
                                                 String.Empty,
                                                 null, new CallableAction(delegate () { }));
    }
}
