// Stand-in for Soomla.Store.StoreInventory (Soomla billing library): buying an item through the
// market. The market purchase starts at once and is answered on the next frame: cancelled, or
// paid when a test has called SoomlaStore.PayNextPurchases(true).
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
    /// <summary>Buys the store's items.</summary>
    public static class StoreInventory
    {
        /// <summary>Buys the item with the id (KeyNotFoundException for an unknown id).</summary>
        public static void BuyItem(string itemId)
        {
            var item = StoreInfo.GetPurchasableItem(itemId);
            StoreEvents.MarketPurchaseStarted(item);
            var paid = SoomlaStore.Pays;
            SoomlaStore.Answer(() =>
            {
                Debug.Log("store-purchase " + itemId + (paid ? " paid" : " cancelled"));
                if (paid) StoreEvents.MarketPurchase(item, "", new Dictionary<string, string>());
                else StoreEvents.MarketPurchaseCancelled(item);
            });
        }
    }
}
