/*
 * Fills a scroll list with one ChestInfo per offer box and keeps an end-time countdown up to date.
 * OnInitWithData clears the list, copies each box's chest id, price, limit and background, and
 * adds its possible and guaranteed contents as nested ChestInfo entries marked MAYBE or MUST.
 * Update calls FormatTimeLeft every frame, which colours the remaining time. When the time runs
 * out, it disables every item's buy button once, tracked by buttonFlag.
 */
using System.Collections;
namespace fortress.OfferTool
{
    using UnityEngine;
    using fortress.Models.OfferTool;
    using fortress.Views.Common;

    public class MysteryOffer : NGUIMenuPane
    {
        [SerializeField] public UISprite bg;
        [SerializeField] private UILabel endTime;
        [SerializeField] private UILabel title;
        [SerializeField] private NGUIScrollView list;

        private long endTimeValue;
        /// <summary>
        /// Set once the buy buttons have been disabled after expiry. Only CloseWindow clears it;
        /// OnInitWithData does not.
        /// </summary>
        private bool buttonFlag;

        protected override void OnInitWithData(object param)
        {
            Hashtable dataHashTable = param as Hashtable;
            endTimeValue = Global.INT64(dataHashTable["endTime"]);

            HashObject offerInfo = dataHashTable["offer"] as HashObject;
            string offerId = dataHashTable["offerId"] as string;

            string bgImageName = offerInfo["bg"].Value as string;
            if (IconSpriteManager.Instance.IsAtlasExist("Offer_Bg", bgImageName))
            {
                IconSpriteManager.Instance.SetIconSprite(bg, TextureType.OFFER_BG, bgImageName);
            }
            else
            {
                IconSpriteManager.Instance.SetIconSprite(bg, TextureType.OFFER_TOOL, "default_mystery_bg");
            }
            string stringId = offerInfo["stringId"].Value as string;
            title.text = NGUIMediator.GetLocalizedString("PaymentOffer.Title" + stringId);

            Hashtable sorucesTable = offerInfo["box"].Table as Hashtable;
            // Cleared first so that a repeated init does not stack items from an earlier offer.
            list.Clear();
            // Boxes are read by key Global.ap plus 0 up to Count - 1. Every box is listed,
            // including ones whose limit is zero.
            for (int i = 0; i < sorucesTable.Count; i++)
            {
                HashObject source = sorucesTable[Global.ap + i] as HashObject;
                ChestInfo item = new ChestInfo();
                item.offerId = offerId;
                item.id = Global.INT32(source["chestId"]);
                item.price = Global.INT32(source["price"]);
                item.limitTime = Global.INT32(source["limit"]);
                item.boxBg = source["boxBg"].Value as string;
                // Maybe entries are added before must entries, so chestContain holds all MAYBE
                // contents first. A missing maybe or must key just skips that group.
                if (source["chestContain"]["maybe"] != null)
                {
                    Hashtable maybeArray = source["chestContain"]["maybe"].Table as Hashtable;
                    for (int j = 0; j < maybeArray.Count; j++)
                    {
                        HashObject maybeSource = maybeArray[Global.ap + j] as HashObject;
                        ChestInfo container = new ChestInfo();
                        container.type = ChestInfo.MAYBE;
                        container.num = Global.INT32(maybeSource["qty"]);
                        container.id = Global.INT32(maybeSource["itemId"]);
                        item.chestContain.Add(container);
                    }
                }

                if (source["chestContain"]["must"] != null)
                {
                    Hashtable mustArray = source["chestContain"]["must"].Table as Hashtable;
                    for (int j = 0; j < mustArray.Count; j++)
                    {
                        HashObject mustSource = mustArray[Global.ap + j] as HashObject;
                        ChestInfo container = new ChestInfo();
                        container.type = ChestInfo.MUST;
                        container.num = Global.INT32(mustSource["qty"]);
                        container.id = Global.INT32(mustSource["itemId"]);
                        item.chestContain.Add(container);
                    }
                }

                list.AddAndReset(item);
            }
        }

        public void Update()
        {
            FormatTimeLeft();
        }
    
        private void FormatTimeLeft()
        {
            // An end time of zero or less means no countdown, and the label is left unchanged.
            if (endTimeValue > 0)
            {
                // endTimeValue and GameMainCS.unixtime are both in seconds, so the difference is
                // the number of seconds left.
                long secondsLeft = endTimeValue - GameMainCS.unixtime();
                if (secondsLeft > 0)
                {
                    // secondsLeft is in seconds and a TimeSpan tick is 100 ns, so 10,000,000 ticks per
                    // second. Example: 90,000 s is about 1.04 days and shows green.
                    System.TimeSpan time = new System.TimeSpan(secondsLeft * System.TimeSpan.TicksPerSecond);
                    string showStr = Global.timeFormatStr(secondsLeft);
                    // Under one day, fewer than 86,400 seconds (for example 3,600), the time is
                    // wrapped in a red colour tag; a day or more uses green.
                    if (time.TotalDays < 1)
                    {
                        endTime.text = NGUIMediator.GetLocalizedString("Alliancewar.endsin") + " [fd0000]" + showStr + "[-]";
                    }
                    else
                    {
                        endTime.text = NGUIMediator.GetLocalizedString("Alliancewar.endsin") + " [01ff00]" + showStr + "[-]";
                    }
                }
                else
                {
                    // After expiry the label shows the Error.err_3506 text every frame, but the
                    // buttons are disabled only on the first expired frame.
                    endTime.text = NGUIMediator.GetLocalizedString("Error.err_3506"); 

                    if (!buttonFlag)
                    {
                        // Only direct children of the list transform are checked, and children
                        // without a MysteryOfferItem are skipped.
                        int childCount = list.transform.childCount;
                        for (int i = 0; i < childCount; i++)
                        {
                            MysteryOfferItem offerItem = list.transform.GetChild(i).GetComponent<MysteryOfferItem>();
                            if (offerItem!=null)
                            {
                                offerItem.buy.isEnabled = false;
                            } 
                        }

                        buttonFlag = true;
                    }
                }
            }
        }

        /// <summary>
        /// Clears buttonFlag before popping, so a later showing of this component can disable its
        /// buttons again on expiry.
        /// </summary>
        public void CloseWindow()
        {
            buttonFlag = false;
            MenuMgrCS.getInstance().PopNGUIMenuPane();
        }       
    }
}
