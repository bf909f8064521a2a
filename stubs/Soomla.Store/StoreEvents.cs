// Stand-in for Soomla.Store.StoreEvents (Soomla billing library): the store's events the game
// subscribes to, raised by the stand-in store as a real store raises them.
using System;
using System.Collections.Generic;

namespace Soomla.Store
{
    /// <summary>The store's events.</summary>
    public static class StoreEvents
    {
        /// <summary>A market purchase of the item has started.</summary>
        public static event Action<PurchasableVirtualItem> OnMarketPurchaseStarted;

        /// <summary>The item was paid for (item, payload, extra details of the market).</summary>
        public static event Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;

        /// <summary>The market purchase of the item was cancelled.</summary>
        public static event Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;

        /// <summary>The market purchase of the item waits for approval (item, payload).</summary>
        public static event Action<PurchasableVirtualItem, string> OnMarketPurchaseDeferred;

        /// <summary>Restoring transactions has finished (whether it succeeded).</summary>
        public static event Action<bool> OnRestoreTransactionsFinished;

        /// <summary>The store has been initialized.</summary>
        public static event Action OnSoomlaStoreInitialized;

        /// <summary>The store met an unexpected error (its code).</summary>
        public static event Action<int> OnUnexpectedStoreError;

        internal static void MarketPurchaseStarted(PurchasableVirtualItem item) { OnMarketPurchaseStarted?.Invoke(item); }

        internal static void MarketPurchase(PurchasableVirtualItem item, string payload, Dictionary<string, string> extra) { OnMarketPurchase?.Invoke(item, payload, extra); }

        internal static void MarketPurchaseCancelled(PurchasableVirtualItem item) { OnMarketPurchaseCancelled?.Invoke(item); }

        internal static void RestoreTransactionsFinished(bool success) { OnRestoreTransactionsFinished?.Invoke(success); }

        internal static void SoomlaStoreInitialized() { OnSoomlaStoreInitialized?.Invoke(); }
    }
}
