using System;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J15: buying a character through StoreManager.Buy and the billing stand-in unlocks and saves it
/// only when paid. J17: the shop's bolt pack (paid) adds its bolts, its Watch button pays ad bolts,
/// and a restore ends in the restore message. J25: leaving Ranking signed in to Facebook and
/// Settings signed in to Google Play Games pays each one-off bonus once. Each starts the scene as
/// the host does.
/// </summary>
public class StoreBonusTests : GameTest, IDisposable
{
    // The billing stand-in is static: StoreController.Start subscribes to StoreEvents at every
    // boot and the store initializes once, so each test starts and ends with a fresh one.
    public StoreBonusTests() { ResetBilling(); }

    public void Dispose()
    {
        SoomlaStore.PayNextPurchases(false);
        ResetBilling();
    }

    [Fact]
    public void BoughtCharacterIsUnlockedAndSavedOnlyWhenPaid()
    {
        Boot();
        var nova = Manager<UnitManager>.Instance.GetByProductId("character_06");
        Assert.False(nova.Useable);

        Manager<StoreManager>.Instance.Buy(nova.ProductId); // as the team view's purchase confirmation does
        Engine.Step(2);
        Assert.False(nova.Useable);

        try
        {
            SoomlaStore.PayNextPurchases(true);
            Manager<StoreManager>.Instance.Buy(nova.ProductId);
            Engine.Step(2);
        }
        finally { SoomlaStore.PayNextPurchases(false); }
        Assert.True(nova.Useable);

        Engine.NewScene();
        Manager.ResetAllManagers();
        ResetBilling();
        Boot();
        Assert.True(Manager<UnitManager>.Instance.GetByProductId("character_06").Useable);
    }

    [Fact]
    public void ShopPackPaysItsBoltsWatchPaysAdBoltsAndRestoreEndsInItsMessage()
    {
        Boot();
        var shop = Manager<ResourceManager>.Instance.Load<ShopViewRenderer>();
        var data = Manager<DataManager>.Instance;

        Manager<SceneManager>.Instance.Enter(Scene.Gacha);
        Engine.Wait(2);
        Click(Engine.FindByPath("UI_Gacha(Clone)/shopButton").GetComponent<Button>());
        Engine.Wait(1);
        var paid = data.PaidLightenings;
        try
        {
            SoomlaStore.PayNextPurchases(true);
            Click(Engine.FindByPath("UI_Shop(Clone)/Pack01").GetComponent<Button>());
        }
        finally { SoomlaStore.PayNextPurchases(false); }
        Assert.Equal(paid + 30, data.PaidLightenings);

        var free = data.FreeLightenings;
        Click(Engine.FindByPath("UI_Shop(Clone)/Watch").GetComponent<Button>());
        var settings = Settings<AdvertisementSettings>.Instance;
        Assert.InRange(data.FreeLightenings - free, settings.MinimumLightings, settings.MaximumLightings);
        Assert.Equal((data.FreeLightenings - free).ToString(), ((Text)Get(Get(shop, "Instance"), "lighteningEffectText")).text);

        Manager<StoreManager>.Instance.Restore(); // what the Settings Restore option does (hidden on Android)
        Engine.Step(2);
        Assert.Contains(Settings<LocaleSettings>.Instance.GetDialogText("modalRestoreSuccess"),
            UnityEngine.Object.FindObjectsOfType<Text>().Select(t => t.text));
    }

    [Fact]
    public void FacebookAndGooglePlayGamesBonusesArePaidOnceWhenLeavingSignedIn()
    {
        FB.LogOut(); // the Facebook stand-in's sign-in outlives a test
        try
        {
            Boot();
            var data = Manager<DataManager>.Instance;
            var gifts = Settings<GiftSettings>.Instance;
            var bolts = data.FreeLightenings;

            for (var visit = 0; visit < 2; visit++)
            {
                // The Facebook window's confirm enters Ranking, which signs in; its close leaves.
                Manager<SceneManager>.Instance.Enter(Scene.Ranking);
                Engine.Wait(2);
                Assert.True(Manager<AnalyticsManager>.Instance.IsFacebookLogin());
                Manager<SceneManager>.Instance.Leave();
                Engine.Wait(2);
                Assert.Equal(bolts + gifts.RankingFacebookBonus, data.FreeLightenings);
            }
            Assert.False(data.ShowFacebookTutorial);

            Manager<SceneManager>.Instance.Enter(Scene.Settings);
            Engine.Wait(2);
            var settings = UnityEngine.Object.FindObjectOfType<SettingSceneRenderer>();
            Click((Button)Get(Get(settings, "googlePlayGamesSwitchableOption"), "falseStateButton"));
            Click((Button)Get(settings, "closeButton"));
            Engine.Wait(2);
            bolts += gifts.RankingFacebookBonus + gifts.GameCenterBonus;
            Assert.Equal(bolts, data.FreeLightenings);
            Manager<SceneManager>.Instance.Enter(Scene.Settings);
            Engine.Wait(2);
            Manager<SceneManager>.Instance.Leave();
            Engine.Wait(2);
            Assert.Equal(bolts, data.FreeLightenings);
            Assert.False(data.ShowGameCenterTutorial);
        }
        finally
        {
            FB.LogOut();
            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        }
    }

    /// <summary>Drops the billing stand-in's subscriptions and store, as a fresh process has them.</summary>
    private static void ResetBilling()
    {
        foreach (var field in typeof(StoreEvents).GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(f => typeof(System.Delegate).IsAssignableFrom(f.FieldType)))
            field.SetValue(null, null);
        typeof(SoomlaStore).GetProperty("Initialized").SetValue(null, false);
    }
}
