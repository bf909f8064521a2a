// Stand-in for Soomla.Store.PurchaseType, PurchaseWithMarket and MarketItem (Soomla billing
// library): an item bought with real money through the market. The stand-in's market supplies no
// product details, so the price text and currency code stay empty.
namespace Soomla.Store
{
    /// <summary>A way of buying an item.</summary>
    public abstract class PurchaseType
    {
    }

    /// <summary>Buying through the market with real money.</summary>
    public class PurchaseWithMarket : PurchaseType
    {
        /// <summary>Buys the market product with the id at the price.</summary>
        public PurchaseWithMarket(string productId, double price)
        {
            MarketItem = new MarketItem(productId, price);
        }

        /// <summary>The market's product.</summary>
        public MarketItem MarketItem { get; private set; }
    }

    /// <summary>A product of the market.</summary>
    public class MarketItem
    {
        /// <summary>Makes the product with the id at the price.</summary>
        public MarketItem(string productId, double price)
        {
            ProductId = productId;
            Price = price;
        }

        /// <summary>The market's id of the product.</summary>
        public string ProductId { get; private set; }

        /// <summary>The price the game registered.</summary>
        public double Price { get; private set; }

        /// <summary>The market's currency code for the price ("" while the market has supplied none).</summary>
        public string MarketCurrencyCode { get; private set; } = "";

        /// <summary>The market's price text with its currency ("" while the market has supplied none).</summary>
        public string MarketPriceAndCurrency { get; private set; } = "";
    }
}
