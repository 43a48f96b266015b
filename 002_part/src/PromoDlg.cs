/*
 * A popup dialog that takes a typed promo code, sends it to the server for redemption and, on
 * success, shows the granted chest. Init wires the buttons and localized labels, and DrawItem
 * draws the widgets. Confirming pops this dialog before the network request, so the RedeemOk
 * callback pushes the chest detail menu afterwards.
 */
using UnityEngine;
using Boo.Lang;

[System.Serializable]
public class PromoDlg : PopMenu  {

    public InputText inputCode;
    public Button btnConfirm;
    public Button btnCancel;
    
    
	// Use this for initialization
	public override void  Init () {
		base.Init();
		
        // Close and Cancel both just pop this dialog.
        btnClose.OnClick = Close;
        btnCancel.OnClick = Close;
        
        btnConfirm.OnClick	 = ConfirmPromoCode;
		
        btnConfirm.txt = fortress.Data.getArString("Common.OK_Button");
        btnCancel.txt = fortress.Data.getArString("Common.Cancel_Button");
        
        title.txt = fortress.Data.getArString("Settings.Promo_Title");
	}
	
    public override void DrawItem(){
		btnClose.Draw();
        
        title.Draw();
		
        inputCode.Draw();
        
        btnConfirm.Draw();
        btnCancel.Draw();
	}
    
    /// <summary>
    /// Trims the input; a null or empty code returns without closing the dialog or sending a
    /// request.
    /// </summary>
    public virtual void ConfirmPromoCode(object param){
        string code = null;
        if(inputCode.txt != null)
            code = inputCode.txt.Trim();
        
        Datas d = Datas.instance();
        
        if(code == null || code.Length == 0)
            return;
        
        MenuMgr.instance.PopMenu("PromoDlg");
        UnityNet.Redeem("exchange", code, new UnityNet.ackFun(RedeemOk), null);
    }
	
    
    public virtual void Close(object param){
        MenuMgr.instance.PopMenu("PromoDlg");
    }

    
    /// <summary>
    /// Copies the server's chest fields into the shape the ChestDetail menu reads and marks the
    /// chest free and not in the shop, then credits the items through useChestGain.
    /// </summary>
    private void RedeemOk(HashObject result){
        Hash data = new Hash();
        data.Add("ID", fortress.Global.INT32(result["chestId"].Value));
        data.Add("Title", result["title"].Value);
        data.Add("Desc", result["intr"].Value);
        data.Add("SubItems", result["items"]);
        data.Add("Category", "Dennys");
        data.Add("inShop", false);
        data.Add("Price", result["price"].Value);
        data.Add("SalePrice", fortress.Data.getArString("Common.Free"));
        
        
        HashObject ob = new HashObject(data);
        
        MenuMgr.instance.PushMenu("ChestDetail", ob, "trans_pop");
        
        MyItems.instance().useChestGain(result["items"],0,true);
    }
}
