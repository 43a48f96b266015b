using System;

namespace fortress.OfferTool
{
    /// <summary>
    /// Offer tool server calls; results come back as HashObject through the callbacks.
    /// </summary>
    public interface IOfferToolNet
    {
        /// <summary>
        /// 开启宝箱
        /// </summary>
        /// <param name="chestId">toolId</param>
        /// <param name="offerId">OfferId</param>
        /// <param name="callback">Callback</param>
        void BuyMysteryOfferItem(String chestId, string offerId, Action<HashObject> callback);

        /// <summary>
        /// 更新OfferTool数据
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="chestId">toolId</param>
        void UpdateOfferData(HashObject obj, int chestId);

        /// <summary>
        /// Offer ids are strings here, while UpdateOfferData takes an int chest id.
        /// </summary>
        void CloseFreebieOffer(string offerId, Action<HashObject> callback);

        void UpdateMainChromeOfferData();
        /// <summary>
        /// currentPrice is an int.
        /// </summary>
        void RewardOfferDirectBuy(int currentPrice);
    }
}
