// Stand-in for Soomla.Store.PurchaseType, PurchaseWithMarket and MarketItem (Soomla billing
// library): an item bought with real money through the market. The stand-in's market is a US one
// that quotes the price the game registered.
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
            // The stand-in's market is a US one and quotes the price the game registered.
            MarketCurrencyCode = "USD";
            MarketPriceAndCurrency = "$" + price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>The market's id of the product.</summary>
        public string ProductId { get; private set; }

        /// <summary>The price the game registered.</summary>
        public double Price { get; private set; }

        /// <summary>The market's currency code for the price.</summary>
        public string MarketCurrencyCode { get; private set; } = "";

        /// <summary>The market's price text with its currency.</summary>
        public string MarketPriceAndCurrency { get; private set; } = "";
    }
}
