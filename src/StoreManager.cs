/*
 * Supplies the store's asset lists through IStoreAssets and forwards buying, restoring and price
 * lookups to the Soomla store. Add methods fill the lists that the Get methods return as arrays.
 * Purchased and Finished let outside code raise the purchase events, which Reset sets to empty
 * delegates so they can be raised without null checks. Reset also empties the lists and clears the
 * restore flag.
 */
using System.Collections.Generic;
using Soomla.Store;

public class StoreManager : Manager<StoreManager>, IStoreAssets
{
    public delegate void ItemPurchasedHandler(string id);
    public delegate void PurchaseFinishedHandler();

    public bool RestoreTransactionsCalled { get { return restoreTransactionsCalled; } }

    protected bool restoreTransactionsCalled;

    protected List<VirtualGood> goods;
    protected List<VirtualCurrencyPack> packs;
    protected List<VirtualCurrency> currencies;

    public event ItemPurchasedHandler OnItemPurchased;
    public event PurchaseFinishedHandler OnPurchaseFinished;

    public int GetVersion()
    {
        return 1;
    }

    public VirtualCurrency[] GetCurrencies()
    {
        return currencies.ToArray();
    }

    public VirtualGood[] GetGoods()
    {
        return goods.ToArray();
    }

    public VirtualCurrencyPack[] GetCurrencyPacks()
    {
        return packs.ToArray();
    }

    public VirtualCategory[] GetCategories()
    {
        return new VirtualCategory[] { };
    }

    public void AddVirtualCurrency(string id, string name)
    {
        currencies.Add(new VirtualCurrency(name, string.Empty, id));
    }

    public void AddVirtualPack(string id, string name, string currency, string description, int amount)
    {
        // The pack's market product id is its own item id.
        packs.Add(new VirtualCurrencyPack(
            name,
            description, id, amount, currency,
            new PurchaseWithMarket(id, 0)
        ));
    }

    public void AddVirtualGood(string id, string name, string description)
    {
        goods.Add(new LifetimeVG(
            name,
            description, id,
            new PurchaseWithMarket(id, 0)
        ));
    }

    public bool Buy(string id)
    {
        // The result is always true; Buy neither waits for nor checks the purchase outcome.
        StoreInventory.BuyItem(id);

        return true;
    }

    public void Purchased(string id)
    {
        OnItemPurchased(id);
    }

    public void Finished()
    {
        OnPurchaseFinished();
    }

    public string GetPriceString(string id)
    {
        var item = StoreInfo.GetPurchasableItemWithProductId(id);

        // The cast expects the item to be bought through the market; an empty price text yields
        // null.
        var type = (PurchaseWithMarket)item.PurchaseType;
        var content = type.MarketItem.MarketPriceAndCurrency;

        if (!string.IsNullOrEmpty(content) && content.Length > 0)
        {
            return content;
        }

        return null;
    }

    public void Restore()
    {
        // The flag records that a restore was asked for; only Reset clears it.
        restoreTransactionsCalled = true;
        SoomlaStore.RestoreTransactions();
    }

    public override void Reset()
    {
        goods = new List<VirtualGood>();
        packs = new List<VirtualCurrencyPack>();
        currencies = new List<VirtualCurrency>();
        restoreTransactionsCalled = false;

        OnItemPurchased = delegate { };
        OnPurchaseFinished = delegate { };
    }
}
