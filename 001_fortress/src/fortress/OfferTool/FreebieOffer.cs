/*
 * Runs a pane that hands out a series of chests through three clickable positions. OnInitWithData
 * loads the background, title and box table; InitBoxs keeps only boxes with a limit above zero,
 * and InitGameObject shows free or priced buttons based on the first box's price. A click disables
 * that position, advances openBoxCount and calls OpenOrBuyChest, which always takes box
 * openBoxCount - 1, so boxes go out in table order whichever position is clicked. A successful
 * purchase deducts gems locally, reveals the chest, reloads the boxes from the server reply and
 * offers the unclicked positions again.
 */
using System.Collections;

namespace fortress.OfferTool
{
    using UnityEngine;
    using System;
    using fortress.Views.Common;
    using fortress.Models.OfferTool;

    public class FreebieOffer : NGUIMenuPane
    {
        [SerializeField] public UILabel title;
        [SerializeField] public UILabel itemTitle;
        [SerializeField] public UISprite itemIcon;
        [SerializeField] public UIWidget itemOne;
        [SerializeField] public UIWidget itemTwo;
        [SerializeField] public UIWidget itemThree;
        [SerializeField] public UIWidget boxOne;
        [SerializeField] public UIWidget boxTwo;
        [SerializeField] public UIWidget boxThree;
        [SerializeField] public UIButton btnOne;
        [SerializeField] public UIButton btnTwo;
        [SerializeField] public UIButton btnThree;
        [SerializeField] public UISprite itemOneIcon;
        [SerializeField] public UISprite itemTwoIcon;
        [SerializeField] public UISprite itemThreeIcon;
        [SerializeField] public UISprite bg;
        [SerializeField] public UIButton btnOneBuy;
        [SerializeField] public UIButton btnTwoBuy;
        [SerializeField] public UIButton btnThreeBuy;
        [SerializeField] private UILabel oneBuyTxt;
        [SerializeField] private UILabel twoBuyTxt;
        [SerializeField] private UILabel threeBuyTxt;
        [SerializeField] public UISprite oneGem;
        [SerializeField] public UISprite twoGem;
        [SerializeField] public UISprite threeGem;
        [SerializeField] public UILabel buyOneLabel;
        [SerializeField] public UILabel buyTwoLabel;
        [SerializeField] public UILabel buyThreeLabel;
       
        /// <summary>
        /// Counts clicks since the last InitBoxs. A click increments it first, so the box bought is
        /// index openBoxCount - 1, and InitBoxs resets it to zero.
        /// </summary>
        private int openBoxCount;
        private long endTimeValue;
        /// <summary>
        /// Boxes with a limit above zero, keyed by Global.ap plus a contiguous zero-based index.
        /// </summary>
        private Hashtable boxs = new Hashtable();
        /// <summary>
        /// Chest of the last box, named in the title and shown in itemIcon.
        /// </summary>
        private int showChestId;
        private string showChestName = string.Empty;
        private int currentOpenChestId;
        /// <summary>
        /// Box count from the latest InitBoxs. It is set to zero when a purchase fails or the reply
        /// has no t3 activity, and CloseWindow asks for confirmation only while it is above zero.
        /// </summary>
        private int boxCounts;
        private string offerId = string.Empty;
        /// <summary>
        /// Set only after a purchase at that position succeeds. enableButton never shows the buy
        /// button of a flagged position again.
        /// </summary>
        private bool clickOneButton;
        private bool clickTwoButton;
        private bool clickThreeButton;
        private IOfferToolNet offerToolNet;

        /// <summary>
        /// Created on first use by reflection from the type named
        /// Assembly-UnityScript.OfferToolNetJSImpl and then cached. If Global.GetType finds no such
        /// type, the field stays null and the lookup runs again on the next access.
        /// </summary>
        IOfferToolNet OfferToolNetObject
        {
            get
            {
                if (offerToolNet == null)
                {
                    Type t = Global.GetType("Assembly-UnityScript.OfferToolNetJSImpl");
                    if (t != null)
                    {
                        object o = Activator.CreateInstance(t);
                        if (o != null)
                        {
                            offerToolNet = (IOfferToolNet)o;                            
                        }
                    }
                }

                return offerToolNet;
            }
        }

        // Initialize with the incoming data
        protected override void OnInitWithData(object param)
        {
            // Clears the click state and enables all six buttons, so nothing from an earlier
            // showing of the pane carries over.
            openBoxCount = 0;
            clickOneButton = false;
            clickTwoButton = false;
            clickThreeButton = false;
            btnOne.isEnabled = true;
            btnTwo.isEnabled = true;
            btnThree.isEnabled = true;
            btnOneBuy.isEnabled = true;
            btnTwoBuy.isEnabled = true;
            btnThreeBuy.isEnabled = true;
            // param is expected to be a Hashtable with endTime, offer and offerId entries.
            Hashtable dataHashTable = param as Hashtable;

            endTimeValue = Global.INT64(dataHashTable["endTime"]);  
                      
            HashObject offerInfo = dataHashTable["offer"] as HashObject;
            offerId = dataHashTable["offerId"] as string;

            string bgImageName = offerInfo["bg"].Value as string;
            // Uses the named background if the Offer_Bg atlas has it, otherwise the default
            // freebie background from the offer tool textures.
            if (IconSpriteManager.Instance.IsAtlasExist("Offer_Bg", bgImageName))
            {
                IconSpriteManager.Instance.SetIconSprite(bg, TextureType.OFFER_BG, bgImageName);
            }
            else
            {
                IconSpriteManager.Instance.SetIconSprite(bg, TextureType.OFFER_TOOL, "default_freebie_bg");
            }

            string stringId = offerInfo["stringId"].Value as string;
            title.text = NGUIMediator.GetLocalizedString("PaymentOffer.Title" + stringId);

            Hashtable sorucesTable = offerInfo["box"].Table as Hashtable;
            // Must run before the empty check and before InitGameObject, which reads box zero.
            InitBoxs(sorucesTable);
            // Keys are Global.ap plus a zero-based index, so Count - 1 is the last box; an offer
            // with no box left with a limit hides the buttons and shows no chest.
            if (boxs.Count == 0)
            {
                InactiveButton();
                return;
            }
            HashObject lastBox = boxs[Global.ap + (boxs.Count - 1)] as HashObject;
            showChestId = Global.INT32(lastBox["chestId"]);

            showChestName = NGUIMediator.GetLocalizedString("itemName.i" + showChestId);

            // Runs after showChestName is set, because InitGameObject formats that name into
            // itemTitle.
            InitGameObject();

            string showChestImage = string.Empty;

            // Mystery chests take their image from MystryChestControl. Other items use Datas and
            // fall back to "i" plus the id when no name is found, the same rule ShowBuyItem
            // applies.
            if (SELSAREN.DataTable.MystryChestControl.Instance.IsMystryChest(showChestId))
            {
                showChestImage = SELSAREN.DataTable.MystryChestControl.Instance.GetChestImage(showChestId);                
            }
            else
            {
                showChestImage = Datas.instance().getImageName(showChestId);
                if (string.IsNullOrEmpty(showChestImage))
                {
                    showChestImage = "i" + showChestId;   
                }
            }
            IconSpriteManager.Instance.SetIconSprite(itemIcon, showChestImage);
        }

        /// <summary>
        /// Rebuilds boxs from the incoming table and resets openBoxCount. Example: source limits 0,
        /// 2, 1 give key ap+0 for source 1 and ap+1 for source 2, and boxCounts 2.
        /// </summary>
        private void InitBoxs(Hashtable sorucesTable)
        {
            int j = 0;
            boxs.Clear();
            openBoxCount = 0;
            for (int i = 0; i < sorucesTable.Count; i++)
            {
                // Reads source keys Global.ap + 0 up to Count - 1, so the incoming table must be
                // numbered that way.
                HashObject source = sorucesTable[Global.ap + i] as HashObject;
                int limitTime = Global.INT32(source["limit"]);
                if (limitTime > 0)
                {
                    boxs.Add(Global.ap + j, source);
                    j++;
                }
            }
            boxCounts = boxs.Count;
        }

        /// <summary>
        /// Only the first box's price matters here. Above zero, the three buy buttons are shown
        /// with gem icons and a "price Buy" label; otherwise the result widgets are hidden and the
        /// closed boxes with their free open buttons are shown.
        /// </summary>
        private void InitGameObject()
        {
            HashObject source = boxs[Global.ap + 0] as HashObject;
            int price = Global.INT32(source["price"]);

            if (price > 0)
            {
                NGUITools.SetActive(btnOne.gameObject, false);
                NGUITools.SetActive(btnTwo.gameObject, false);
                NGUITools.SetActive(btnThree.gameObject, false);

                NGUITools.SetActive(btnOneBuy.gameObject, true);
                NGUITools.SetActive(btnTwoBuy.gameObject, true);
                NGUITools.SetActive(btnThreeBuy.gameObject, true);

                NGUITools.SetActive(oneGem.gameObject, true);
                NGUITools.SetActive(twoGem.gameObject, true);
                NGUITools.SetActive(threeGem.gameObject, true);

                buyOneLabel.text = price + " " + NGUIMediator.GetLocalizedString("Common.Buy");
                buyTwoLabel.text = price + " " + NGUIMediator.GetLocalizedString("Common.Buy");
                buyThreeLabel.text = price + " " + NGUIMediator.GetLocalizedString("Common.Buy");

            }
            else
            {
                NGUITools.SetActive(itemOne.gameObject, false);
                NGUITools.SetActive(itemTwo.gameObject, false);
                NGUITools.SetActive(itemThree.gameObject, false);

                NGUITools.SetActive(boxOne.gameObject, true);
                NGUITools.SetActive(boxTwo.gameObject, true);
                NGUITools.SetActive(boxThree.gameObject, true);

                NGUITools.SetActive(btnOneBuy.gameObject, false);
                NGUITools.SetActive(btnTwoBuy.gameObject, false);
                NGUITools.SetActive(btnThreeBuy.gameObject, false);

                NGUITools.SetActive(btnOne.gameObject, true);
                NGUITools.SetActive(btnTwo.gameObject, true);
                NGUITools.SetActive(btnThree.gameObject, true);

                NGUITools.SetActive(oneGem.gameObject, false);
                NGUITools.SetActive(twoGem.gameObject, false);
                NGUITools.SetActive(threeGem.gameObject, false);
            }

            // Three boxes use Offer.info_9, two use Offer.info_10 and one uses Offer.info_11. Any
            // other count leaves itemTitle unchanged.
            switch (boxs.Count)
            {
                case 1:
                    itemTitle.text = string.Format(NGUIMediator.GetLocalizedString("Offer.info_11"), showChestName);                
                    break;
                case 2:
                    itemTitle.text = string.Format(NGUIMediator.GetLocalizedString("Offer.info_10"), showChestName);                
                    break;
                case 3:
                    itemTitle.text = string.Format(NGUIMediator.GetLocalizedString("Offer.info_9"), showChestName);                
                    break;
            }
        }

        /// <summary>
        /// Each handler disables its buttons before counting the click, because disableButton reads
        /// openBoxCount to choose which set to hide.
        /// </summary>
        public void OpenBoxOne()
        {
            disableButton(1);
            openBoxCount++;
            OpenOrBuyChest(itemOneIcon, itemOne, boxOne, 1);
        }

        public void OpenBoxTwo()
        {
            disableButton(2);
            openBoxCount++;
            OpenOrBuyChest(itemTwoIcon, itemTwo, boxTwo, 2);
        }

        public void OpenBoxThree()
        {
            disableButton(3);
            openBoxCount++;
            OpenOrBuyChest(itemThreeIcon, itemThree, boxThree, 3);
        }

        /// <summary>
        /// Example with boxCounts 3: after the first click openBoxCount is 1 and 1 &lt; 2 selects
        /// Offer.info_10; after the second, 2 &lt; 2 fails and Offer.info_11 is used.
        /// </summary>
        private void ChangeItemTitle()
        {
            if (openBoxCount < boxCounts - 1)
            {
                itemTitle.text = string.Format(NGUIMediator.GetLocalizedString("Offer.info_10"), showChestName);
            }
            else
            {
                itemTitle.text = string.Format(NGUIMediator.GetLocalizedString("Offer.info_11"), showChestName);
            }
        }

        /// <summary>
        /// If nothing has been opened since the last InitBoxs, the other two positions' free
        /// buttons are hidden; otherwise their buy buttons and gem icons are hidden. Either way the
        /// clicked position's free and buy buttons are disabled, which stops a second click on it
        /// while its request runs.
        /// </summary>
        private void disableButton(int buttonPosition)
        {
            switch (buttonPosition)
            {
                case 1:
                    if (openBoxCount > 0)
                    {
                        NGUITools.SetActive(btnTwoBuy.gameObject, false);
                        NGUITools.SetActive(twoGem.gameObject, false);

                        NGUITools.SetActive(btnThreeBuy.gameObject, false);
                        NGUITools.SetActive(threeGem.gameObject, false);
                    }
                    else
                    {
                        NGUITools.SetActive(btnTwo.gameObject, false);
                        NGUITools.SetActive(btnThree.gameObject, false);
                    }
                    btnOne.isEnabled = false;
                    btnOneBuy.isEnabled = false;
                    break;
                case 2:
                    if (openBoxCount > 0)
                    {
                        NGUITools.SetActive(btnOneBuy.gameObject, false);
                        NGUITools.SetActive(oneGem.gameObject, false);

                        NGUITools.SetActive(btnThreeBuy.gameObject, false);
                        NGUITools.SetActive(threeGem.gameObject, false);
                    }
                    else
                    {
                        NGUITools.SetActive(btnOne.gameObject, false);
                        NGUITools.SetActive(btnThree.gameObject, false);
                    }
                    btnTwo.isEnabled = false;
                    btnTwoBuy.isEnabled = false;
                    break;
                case 3:
                    if (openBoxCount > 0)
                    {
                        NGUITools.SetActive(btnOneBuy.gameObject, false);
                        NGUITools.SetActive(oneGem.gameObject, false);

                        NGUITools.SetActive(btnTwoBuy.gameObject, false);
                        NGUITools.SetActive(twoGem.gameObject, false);
                    }
                    else
                    {
                        NGUITools.SetActive(btnOne.gameObject, false);
                        NGUITools.SetActive(btnTwo.gameObject, false);
                    }
                    btnThree.isEnabled = false;
                    btnThreeBuy.isEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Offers the next box, index openBoxCount, on every position not yet bought. If no box is
        /// left, every button is hidden.
        /// </summary>
        private void enableButton()
        {
            if (boxCounts > openBoxCount )
            {
                HashObject source = boxs[Global.ap + openBoxCount] as HashObject;
                // The price is read here as a string, while InitGameObject and OpenOrBuyChest
                // convert it with Global.INT32. A next box priced "0", empty or a single space
                // hides every button rather than showing free ones.
                string price = source["price"].Value as string;
                if (!price.Equals("0") && !price.Equals(string.Empty) && !price.Equals(" "))
                {
                    if (!clickOneButton)
                    {
                        NGUITools.SetActive(btnOneBuy.gameObject, true);
                        buyOneLabel.text = price + " " +NGUIMediator.GetLocalizedString("Common.Buy");
                        NGUITools.SetActive(oneGem.gameObject, true);
                    }
                    if (!clickTwoButton)
                    {
                        NGUITools.SetActive(btnTwoBuy.gameObject, true);
                        buyTwoLabel.text = price + " " + NGUIMediator.GetLocalizedString("Common.Buy");
                        NGUITools.SetActive(twoGem.gameObject, true);                       
                    }
                    if (!clickThreeButton)
                    {
                        NGUITools.SetActive(btnThreeBuy.gameObject, true);
                        buyThreeLabel.text = price + " " + NGUIMediator.GetLocalizedString("Common.Buy");
                        NGUITools.SetActive(threeGem.gameObject, true);                        
                    }
                }
                else
                {
                    InactiveButton();
                }
            }
            else
            {
                InactiveButton();
            }
        }

        private void InactiveButton()
        {
            NGUITools.SetActive(btnOneBuy.gameObject, false);
            NGUITools.SetActive(btnTwoBuy.gameObject, false);
            NGUITools.SetActive(btnThreeBuy.gameObject, false);
            NGUITools.SetActive(btnOne.gameObject, false);
            NGUITools.SetActive(btnTwo.gameObject, false);
            NGUITools.SetActive(btnThree.gameObject, false);
            NGUITools.SetActive(oneGem.gameObject, false);
            NGUITools.SetActive(twoGem.gameObject, false);
            NGUITools.SetActive(threeGem.gameObject, false);
        }

        /// <summary>
        /// Buys box openBoxCount - 1. position only records which slot was used, and itemSprite,
        /// display and notDisplay decide where the result appears.
        /// </summary>
        private void OpenOrBuyChest(UISprite itemSprite, UIWidget display, UIWidget notDisplay, int position)
        {
            int openBoxCountArry = openBoxCount - 1;
            HashObject source = boxs[Global.ap + openBoxCountArry] as HashObject;
            string currentChestId = source["chestId"].Value as string;
            int buyPrice = Global.INT32(source["price"]);
            int inventoryGems = SELSARENPlayer.CurrentPlayer.Gems;

            // Only a price strictly above the gem count stops the purchase; with price 50 and 50
            // gems the request is sent. When short, this pane is popped and the payment menu is
            // pushed with 0.
            if (buyPrice > inventoryGems)
            {               
                MenuMgrCS.getInstance().PopNGUIMenuPane();
                MenuMgrCS.getInstance().PushPaymentMenu(0);
            }
            else
            {
                OfferToolNetObject.BuyMysteryOfferItem(currentChestId, offerId, delegate(HashObject result)
                {
                    bool ok = Global.ToBool(result["ok"].Value);
                    if (ok == true)
                    {
                        // Gems are lowered locally by buyPrice, and the reply is then passed to
                        // UpdateOfferData below.
                        SELSARENPlayer.CurrentPlayer.Gems -= buyPrice;
                        ChangeItemTitle();
                        // Must run before InitBoxs below, because it reads box openBoxCount - 1
                        // from the table as it stood at the click, and InitBoxs replaces boxs and
                        // resets openBoxCount to zero.
                        ShowBuyItem(itemSprite, display, notDisplay);
                        switch (position)
                        {
                            case 1:
                                clickOneButton = true;
                                break;
                            case 2:
                                clickTwoButton = true;
                                break;
                            case 3:
                                clickThreeButton = true;
                                break;
                        }

                        OfferToolNetObject.UpdateOfferData(result, Global.INT32(currentChestId));
                        // A reply with a t3 activity rebuilds boxs from its offer box table, so
                        // the next click starts again at that table's first box. Without one,
                        // boxCounts becomes zero and enableButton hides every button.
                        if (result["activity"]["t3"] != null)
                        {
                            HashObject sorucesTable = result["activity"]["t3"]["offer"]["box"];
                            InitBoxs(sorucesTable.Table);
                        }
                        else
                        {
                            boxCounts = 0;
                        }

                        enableButton();

                        GUICommon.Instance.ToastMsg(NGUIMediator.GetLocalizedString("MoonRune.Result") + NGUIMediator.GetLocalizedString("itemName.i" + currentChestId));
                    }
                    else
                    {
                        // A reply without ok ends the offer in this pane: all buttons are hidden
                        // and CloseWindow no longer asks for confirmation.
                        boxCounts = 0;
                        InactiveButton();
                    }
                });
            }
        }

        /// <summary>
        /// Shows the bought chest's icon in the display widget and hides notDisplay, for example
        /// showing itemOne and hiding boxOne for position one. Nothing changes once openBoxCount
        /// exceeds boxCounts.
        /// </summary>
        private void ShowBuyItem(UISprite itemSprite, UIWidget display, UIWidget notDisplay)
        {
            if (openBoxCount <= boxCounts)
            {
                int openBoxCountArry = openBoxCount - 1;
                HashObject source = boxs[Global.ap + openBoxCountArry] as HashObject;
                int currentChestId = Global.INT32(source["chestId"]);

                string showChestImage = string.Empty;

                if (SELSAREN.DataTable.MystryChestControl.Instance.IsMystryChest(currentChestId))
                {
                    showChestImage = SELSAREN.DataTable.MystryChestControl.Instance.GetChestImage(currentChestId);
                }
                else
                {
                    showChestImage = Datas.instance().getImageName(currentChestId);
                    if (string.IsNullOrEmpty(showChestImage))
                    {
                        showChestImage = "i" + currentChestId;
                    }
                }
                IconSpriteManager.Instance.SetIconSprite(itemSprite, showChestImage);
                NGUITools.SetActive(display.gameObject, true);
                NGUITools.SetActive(notDisplay.gameObject, false);
            }
        }

        /// <summary>
        /// While boxes remain, a confirmation dialog with Offer.info_12 is shown instead of closing
        /// at once.
        /// </summary>
        public void CloseWindow()
        {
            if (boxCounts > 0)
            {
                GameObject dialog = MenuMgrCS.getInstance().PushNGUIMenuPane(NGUIMenuPaneName.ConfirmDialog, null);
                ConfirmDialogCS dialogCS = dialog.GetComponent<ConfirmDialogCS>();
                dialogCS.SetContent(NGUIMediator.GetLocalizedString("Offer.info_12"));
                dialogCS.OkDelegation = ConfirmCloseWindow;
                dialogCS.CancelDelegation = CancelCloseWindow;
                
            }
            else
            {
                MenuMgrCS.getInstance().PopNGUIMenuPane();
            }
        }

        /// <summary>
        /// Closes the offer on the server first. Only an ok reply refreshes the main chrome's offer
        /// data and pops the pane; otherwise the pane stays open.
        /// </summary>
        private void ConfirmCloseWindow()
        {
            OfferToolNetObject.CloseFreebieOffer(offerId, delegate(HashObject result)
            {
                bool ok = Global.ToBool(result["ok"].Value);
                if (ok == true)
                {
                    OfferToolNetObject.UpdateMainChromeOfferData();
                    MenuMgrCS.getInstance().PopNGUIMenuPane();
                }
            });
        }

        private void CancelCloseWindow()
        {
            
        }

        /// <summary>
        /// Back takes the same path as the close button, including the confirmation while boxes
        /// remain.
        /// </summary>
        public override bool OnBackButton()
        {
            CloseWindow();
            return true;
        }
    }
}
