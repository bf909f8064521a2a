// Stand-in for Soomla.Store.StoreInfo (Soomla billing library): the items the game registered,
// found by item id or by market product id.
using System.Collections.Generic;

namespace Soomla.Store
{
    /// <summary>The store's registered items.</summary>
    public static class StoreInfo
    {
        private static Dictionary<string, PurchasableVirtualItem> byItemId = new Dictionary<string, PurchasableVirtualItem>();
        private static Dictionary<string, PurchasableVirtualItem> byProductId = new Dictionary<string, PurchasableVirtualItem>();

        /// <summary>The item bought through the market product with the id (KeyNotFoundException for an unknown id).</summary>
        public static PurchasableVirtualItem GetPurchasableItemWithProductId(string productId)
        {
            return byProductId[productId];
        }

        internal static PurchasableVirtualItem GetPurchasableItem(string itemId)
        {
            return byItemId[itemId];
        }

        internal static void SetAssets(IStoreAssets assets)
        {
            byItemId = new Dictionary<string, PurchasableVirtualItem>();
            byProductId = new Dictionary<string, PurchasableVirtualItem>();
            var items = new List<PurchasableVirtualItem>(assets.GetCurrencyPacks());
            items.AddRange(assets.GetGoods());
            foreach (var item in items)
            {
                byItemId[item.ItemId] = item;
                if (item.PurchaseType is PurchaseWithMarket market) byProductId[market.MarketItem.ProductId] = item;
            }
        }
    }
}
