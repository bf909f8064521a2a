/*
 * Wires the in-game shop at Start. It fills and binds the shop view, hooks store events and
 * StoreManager events, and registers the currency and its packs. It initializes the store when the
 * Main scene is entered. A pack button starts the purchasing view and calls Buy. A successful
 * market purchase reports to StoreManager and analytics. OnItemPurchased then credits the pack
 * amount to PaidLightenings and saves. OnPurchaseFinished stops the purchasing view. The shop view
 * instance, the packs array and one video handler are shared by all these lambdas.
 */
using System.Collections;
using Elnedor.Unity.Advertisements;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;

public class StoreController : MonoBehaviour {
  [SerializeField]
  protected string                 currencyItemName;

  [SerializeField]
  protected string                 currencyItemId;

  [SerializeField]
  protected CurrencyPackProperties[]  packs;

  [SerializeField]
  protected Camera                 mainGameCamera;

  [SerializeField]
  protected GameObject             mainInterfaceContainer;

#region Unity lifecycle
  public void Start() {
    // This one renderer instance is captured by every handler below, so all of them act on the
    // same shop view.
    ShopViewRenderer shopViewPrefab = Manager<ResourceManager>.Instance.Load<ShopViewRenderer>();

    EventManager.VideoFinishedHandler videoFinishedHandler = null;
    // The same delegate instance is passed to OnVideoFinished both before showing the ad and when
    // a purchase finishes.
    videoFinishedHandler = (amount) => {
      shopViewPrefab.ShowLighteningEffect(amount.ToString());
    };

    // Initialize shop view
    shopViewPrefab.Setup((renderer) => {
      foreach (var pack in packs) {
        var price = Manager<StoreManager>.Instance.GetPriceString(pack.ProductId);
        // A known price is shown with the flag true. A null price shows the locked element text
        // with false.
        if (price != null) {
          // Set text as on sale prize if it is exist to avoid Apple's guideline
          renderer.SetItemText(pack.shopButtonType, price, true);
        } else {
          renderer.SetItemText(pack.shopButtonType, Settings<LocaleSettings>.Instance.ElementCharacterLocked, false);
        }
        renderer.SetItemBonus(pack.shopButtonType, Settings<LocaleSettings>.Instance.GetDialogText(pack.bonus));
      }

      renderer.SetItemText(ShopViewRenderer.ShopButtonType.Watch,
                           Settings<LocaleSettings>.Instance.ElementStoreWatch,
                           Manager<AdvertisementManager>.Instance[Placement.Shop].IsLoaded());
    }, mainInterfaceContainer, mainGameCamera);

    // Bind advertisement button action for shop
    shopViewPrefab.BindButtonHandler(ShopViewRenderer.ShopButtonType.Watch, (type) => {
      var ad = Manager<AdvertisementManager>.Instance[Placement.Shop];
      // Only when an ad exists for the shop placement is the video handler registered and the ad
      // coroutine started on this component.
      if (ad != null) {
        Manager<EventManager>.Instance.OnVideoFinished(videoFinishedHandler, true);
        StartCoroutine(ad.Show());
      }
    });

    // The Watch button starts disabled; AdvertisementUpdateCoroutine toggles it once the store
    // reports it is initialized.
    shopViewPrefab.DisableItemButton(ShopViewRenderer.ShopButtonType.Watch);

    // Register StoreEvents handlers
    StoreEvents.OnMarketPurchaseStarted += (item) => {
      // Market purchase items carry PurchaseWithMarket, and the cast gives analytics the currency
      // code and price.
      var market = (PurchaseWithMarket)item.PurchaseType;
      Manager<AnalyticsManager>.Instance.InitiatePurchase(item.ItemId,
                                                          market.MarketItem.MarketCurrencyCode,
                                                          (float)market.MarketItem.Price);
    };
    StoreEvents.OnMarketPurchase += (item, payload, extra) => {
      var market = (PurchaseWithMarket)item.PurchaseType;
      // Purchased runs before Finished, and analytics is reported last.
      Manager<StoreManager>.Instance.Purchased(item.ItemId);
      Manager<StoreManager>.Instance.Finished();
      Manager<AnalyticsManager>.Instance.FinishedPurchase(item.ItemId,
                                                          market.MarketItem.MarketCurrencyCode,
                                                          (float)market.MarketItem.Price);
    };
    // Cancelled and deferred purchases close the purchasing flow through Finished without
    // crediting anything.
    StoreEvents.OnMarketPurchaseCancelled += (item) => {
      Manager<StoreManager>.Instance.Finished();
    };
    StoreEvents.OnMarketPurchaseDeferred += (item, payload) => {
      Manager<StoreManager>.Instance.Finished();
    };
    StoreEvents.OnRestoreTransactionsFinished += (success) => {
      // The result window opens only when StoreManager's RestoreTransactionsCalled is set;
      // otherwise the event is ignored.
      if (Manager<StoreManager>.Instance.RestoreTransactionsCalled) {
        ModalWindowHelper.Open(Manager<ResourceManager>.Instance
                               .Load<MessageWindowRenderer>()
                               .Setup(success ? MessageWindowRenderer.Content.RestoreSuccess
                                      : MessageWindowRenderer.Content.RestoreFailed,
                                      mainInterfaceContainer, mainGameCamera));
      }
    };
    StoreEvents.OnSoomlaStoreInitialized += () => {
      // The availability poll starts only after store initialization, and a new poll starts each
      // time this event fires.
      StartCoroutine(AdvertisementUpdateCoroutine(shopViewPrefab));
    };
    StoreEvents.OnUnexpectedStoreError += (code) => {
      // The purchasing view is stopped before the error window opens, and the error code is
      // logged.
      shopViewPrefab.StopShopPurchasing();
      ModalWindowHelper.Open(Manager<ResourceManager>.Instance.Load<MessageWindowRenderer>().Setup(MessageWindowRenderer.Content.UnexpectedStoreError, mainInterfaceContainer, mainGameCamera));
      Debug.LogError("Store error: " + code);
    };

#region  StoreManager handlers
    Manager<StoreManager>.Instance.OnItemPurchased += (id) => {
      // The purchased id is matched against each pack's ProductId. The first match adds its
      // amount, so a pack of 100 raises PaidLightenings by 100, and saves. Ids matching no pack
      // change nothing.
      foreach (CurrencyPackProperties pack in packs) {
        if (id == pack.ProductId) {
          var amount = (ulong)pack.amount;
          Manager<DataManager>.Instance.PaidLightenings += amount;
          Manager<DataManager>.Instance.Save();
          break;
        }
      }
    };
    Manager<StoreManager>.Instance.OnPurchaseFinished += () => {
      Manager<EventManager>.Instance.OnVideoFinished(videoFinishedHandler, false);
      shopViewPrefab.StopShopPurchasing();
    };
#endregion

    // Add CurrencyPack
    Manager<StoreManager>.Instance.AddVirtualCurrency(currencyItemId, currencyItemName);
    foreach (var pack in packs) {
      // Each button handler captures this pack's own id, so pressing it buys that pack.
      var id = pack.ProductId;
      Manager<StoreManager>.Instance.AddVirtualPack(id, pack.name, currencyItemId, pack.description, pack.amount);
      // Bind pack button handler
      shopViewPrefab.BindButtonHandler(pack.shopButtonType, (type) => {
        shopViewPrefab.StartShopPurchasing();
        Manager<StoreManager>.Instance.Buy(id);
      });
      shopViewPrefab.SetItemAmount(pack.shopButtonType, pack.amount.ToString());
    }

    // Handle to initialize or start store service.
    Manager<SceneManager>.Instance.OnEnter(Scene.Main, (entering) => {
      // Initialize store if it is not ready
      if (!SoomlaStore.Initialized) {
        SoomlaStore.Initialize(Manager<StoreManager>.Instance);
        SoomlaStore.StartIabServiceInBg();
      }
    });
  }

  public void OnDestroy() {
    // Stop store service
    SoomlaStore.StopIabServiceInBg();
  }
#endregion

#region Privates
  /// <summary>
  /// Every 0.1 seconds, enables or disables the Watch button according to whether the shop ad is
  /// loaded. It loops until Unity stops the coroutine with this component.
  /// </summary>
  protected IEnumerator AdvertisementUpdateCoroutine(ShopViewRenderer renderer) {
    while (true) {
      if (Manager<AdvertisementManager>.Instance[Placement.Shop].IsLoaded()) {
        renderer.EnableItemButton(ShopViewRenderer.ShopButtonType.Watch);
      } else {
        renderer.DisableItemButton(ShopViewRenderer.ShopButtonType.Watch);
      }
      yield return new WaitForSeconds(0.1f);
    }
  }
#endregion

#region Private classes
  [System.Serializable]
  protected struct CurrencyPackProperties {
    [HideInInspector]
    public int    id;
    public ShopViewRenderer.ShopButtonType shopButtonType;
    public string iosProductId;
    public string androidProductId;
    public string developmentProductId;
    public string name;
    public string bonus;
    public string description;
    public int    amount;

    /// <summary>
    /// Every store lookup in this controller goes through this property, which returns
    /// androidProductId.
    /// </summary>
    public         string ProductId {
      get {
        return androidProductId;
      }
    }
  }
#endregion
}
