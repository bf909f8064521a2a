// Stand-in for the Soomla.Store virtual item types (Soomla billing library): VirtualItem,
// PurchasableVirtualItem, VirtualCurrency, VirtualCurrencyPack, VirtualGood, LifetimeVG and
// VirtualCategory, as the game builds them. Names and descriptions are for the market's own
// screens, which the stand-in does not have.
namespace Soomla.Store
{
    /// <summary>An item of the store, known by its id.</summary>
    public abstract class VirtualItem
    {
        /// <summary>Makes an item; the name and description are for the market's screens.</summary>
        protected VirtualItem(string name, string description, string itemId)
        {
            ItemId = itemId;
        }

        /// <summary>The item's id.</summary>
        public string ItemId { get; private set; }
    }

    /// <summary>An item that is bought in a given way.</summary>
    public abstract class PurchasableVirtualItem : VirtualItem
    {
        /// <summary>Makes an item bought through the purchase type.</summary>
        protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId)
        {
            PurchaseType = purchaseType;
        }

        /// <summary>How the item is bought.</summary>
        public PurchaseType PurchaseType { get; private set; }
    }

    /// <summary>A currency of the game.</summary>
    public class VirtualCurrency : VirtualItem
    {
        /// <summary>Makes a currency.</summary>
        public VirtualCurrency(string name, string description, string itemId)
            : base(name, description, itemId)
        {
        }
    }

    /// <summary>An amount of a currency sold as one item.</summary>
    public class VirtualCurrencyPack : PurchasableVirtualItem
    {
        /// <summary>
        /// Makes a pack of the amount of the currency with the id (the game keeps its own balance, so
        /// the stand-in keeps none).
        /// </summary>
        public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
        }
    }

    /// <summary>A good of the store.</summary>
    public abstract class VirtualGood : PurchasableVirtualItem
    {
        /// <summary>Makes a good bought through the purchase type.</summary>
        protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
        }
    }

    /// <summary>A good that is bought once and kept.</summary>
    public class LifetimeVG : VirtualGood
    {
        /// <summary>Makes a good bought once through the purchase type.</summary>
        public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
        }
    }

    /// <summary>A group of goods (the game registers none).</summary>
    public class VirtualCategory
    {
    }
}
