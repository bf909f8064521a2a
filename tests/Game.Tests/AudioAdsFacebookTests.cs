using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J27: the home music reaches AudioController's music source, and the Settings music switch
/// mutes it, saved and still muted after a restart. J12: a watched reward ad on the results pays
/// bolts in AdvertisementSettings' range, once per visit. J19/J20: the Settings Facebook switch
/// logs in (AnalyticsManager.IsFacebookLogin) and out, and the language picked there is shown
/// and kept. Each starts the scene as the host does.
/// </summary>
public class AudioAdsFacebookTests : GameTest
{
    [Fact]
    public void HomeMusicPlaysOnTheMusicSourceAndTheMusicSwitchMutesItAfterARestartToo()
    {
        var sources = BootAudio();
        Assert.True(sources[0].isPlaying);
        Assert.Same(Settings<AudioSettings>.Instance[AudioMusicClip.Home], sources[0].clip);

        Click((Button)Get(Get(OpenSettings(), "musicSwitchOption"), "button"));
        Assert.True(sources[0].mute);

        Engine.NewScene();
        Manager.ResetAllManagers();
        sources = BootAudio();
        Assert.True(sources[0].mute);
        Assert.False(sources[1].mute);
    }

    [Fact]
    public void LanguagePickedInSettingsChangesTheTextsOnLeavingAndAfterARestart()
    {
        Boot();
        var english = Settings<LocaleSettings>.Instance.MenuGachaText;
        Click((Button)Get(Get(OpenSettings(), "languageActionOption"), "button"));
        Click(ButtonAt("zhTW"));
        Engine.Wait(2f);

        Assert.Equal(Scene.Main, Manager<SceneManager>.Instance.Current);
        var chinese = Settings<LocaleSettings>.Instance.MenuGachaText;
        Assert.NotEqual(english, chinese);
        Assert.Contains(Object.FindObjectsOfType<Text>(), t => t.text == chinese);

        Engine.NewScene();
        Manager.ResetAllManagers();
        Boot();
        Assert.Contains(Object.FindObjectsOfType<Text>(), t => t.text == chinese);
    }

    [Fact]
    public void WatchedRewardAdPaysBoltsInTheSettingsRangeOncePerVisitOfTheResults()
    {
        Boot();

        // A battle sets the stage when it starts and goes to the results when it ends.
        Manager<BattleManager>.Instance.ResetCurrentStage();
        Manager<SceneManager>.Instance.Goto(Scene.Score);
        Engine.Wait(2);
        var button = RewardButton();
        var before = Manager<DataManager>.Instance.Lightenings;
        Click(button);
        var paid = Manager<DataManager>.Instance.Lightenings - before;

        var settings = Settings<AdvertisementSettings>.Instance;
        Assert.InRange(paid, settings.MinimumLightings, settings.MaximumLightings);
        Assert.Equal(paid.ToString(), ((Text)Get(button.GetComponentInParent<ScoreMenuButton>(), "lighteningEffectText")).text);
        Engine.Wait(0.2f);
        Assert.False(button.interactable);

        Manager<SceneManager>.Instance.Goto(Scene.Main);
        Engine.Wait(2);
        Manager<SceneManager>.Instance.Goto(Scene.Score);
        Engine.Wait(2);
        Assert.True(RewardButton().interactable);
    }

    [Fact]
    public void SettingsFacebookSwitchLogsInAndOut()
    {
        FB.LogOut(); // the Facebook stand-in's sign-in outlives a test
        Boot();
        var facebook = Get(OpenSettings(), "facebookSwitchableOption");
        var logIn = (Button)Get(facebook, "falseStateButton");
        var logOut = (Button)Get(facebook, "trueStateButton");

        Click(logIn);
        Assert.True(Manager<AnalyticsManager>.Instance.IsFacebookLogin());
        Assert.True(logOut.gameObject.activeSelf);
        Assert.False(logIn.gameObject.activeSelf);

        Click(logOut);
        Assert.False(Manager<AnalyticsManager>.Instance.IsFacebookLogin());
        Assert.True(logIn.gameObject.activeSelf);
    }

    /// <summary>Boots the scene as the host does; gives AudioController's music and effect source.</summary>
    private static AudioSource[] BootAudio()
    {
        return Boot().Single(r => r.name == "AudioController").GetComponents<AudioSource>();
    }

    /// <summary>Enters Settings as the home screen's Setting button does; gives the open screen.</summary>
    private static SettingSceneRenderer OpenSettings()
    {
        Manager<SceneManager>.Instance.Enter(Scene.Settings);
        Engine.Wait(2);
        var settings = UnityEngine.Object.FindObjectOfType<SettingSceneRenderer>();
        Assert.True(settings != null, "the Settings screen did not open");
        return settings;
    }

    /// <summary>The Reward button shown in a menu slot of the results.</summary>
    private static Button RewardButton()
    {
        var button = Engine.FindByPath("UI_MenuButton(Clone)/Reward");
        Assert.True(button != null, "the results show no Reward button");
        return button.GetComponent<Button>();
    }
}
