// Stand-in for Soomla.Store.SoomlaStore (Soomla billing library): initializes the store from the
// game's assets and restores transactions. The stand-in's market has nothing to restore, and a
// purchase is cancelled unless a test has switched the stand-in to pay (PayNextPurchases).
using System;
using UnityEngine;

namespace Soomla.Store
{
    /// <summary>The store service.</summary>
    public static class SoomlaStore
    {
        internal static bool Pays { get; private set; }

        /// <summary>Whether Initialize has run.</summary>
        public static bool Initialized { get; private set; }

        /// <summary>Reads the game's assets into the store and raises OnSoomlaStoreInitialized.</summary>
        public static void Initialize(IStoreAssets storeAssets)
        {
            StoreInfo.SetAssets(storeAssets);
            Initialized = true;
            StoreEvents.SoomlaStoreInitialized();
        }

        /// <summary>Starts the market's billing service in the background (nothing to start in the stand-in).</summary>
        public static void StartIabServiceInBg()
        {
        }

        /// <summary>Stops the market's billing service (nothing to stop in the stand-in).</summary>
        public static void StopIabServiceInBg()
        {
        }

        /// <summary>Asks the market for past purchases: on the next frame the restore finishes with success and nothing restored.</summary>
        public static void RestoreTransactions()
        {
            Debug.Log("store-restore nothing to restore");
            Answer(() => StoreEvents.RestoreTransactionsFinished(true));
        }

        /// <summary>
        /// For tests only (no game code or host calls it): while set, market purchases are paid
        /// instead of cancelled.
        /// </summary>
        public static void PayNextPurchases(bool pay)
        {
            Pays = pay;
        }

        /// <summary>Runs the market's answer on the next frame; an exception in it is logged, as for a message.</summary>
        internal static void Answer(Action answer)
        {
            Engine.NextFrame(() =>
            {
                try { answer(); }
                catch (Exception e) { Debug.LogException(e); }
            });
        }
    }
}
