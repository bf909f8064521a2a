// Stand-in for Soomla.Store.IStoreAssets (Soomla billing library): what the game registers with
// the store when it initializes it.
namespace Soomla.Store
{
    /// <summary>The store's items, supplied by the game.</summary>
    public interface IStoreAssets
    {
        /// <summary>The virtual goods.</summary>
        VirtualGood[] GetGoods();

        /// <summary>The packs of currency.</summary>
        VirtualCurrencyPack[] GetCurrencyPacks();
    }
}
