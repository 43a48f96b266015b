/*
 * Confirm dialog for insufficient cash whose OK button pops it and opens the payment menu with
 * argument 2.
 */
using System;
using fortress;

[System.Serializable]
public class NoGemDialog : ConfirmDialog
{
    public override void OnPush(object param)
    {
       m_msg.rect.height = 110;
	   base.setButtonText(Data.getArString("Common.GetMore"), Data.getArString("Common.NotNow"));
	   base.SetAction(Data.getArString("Error.NeedCash"), String.Empty,
	   	new CallableAction(OKfunction),
	   			null);
    }

    private void OKfunction()
    {
	   MenuMgr.getInstance().PopMenu(String.Empty);
	   MenuMgr.getInstance().PushPaymentMenu(2);
    }
}
