using System;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J27: the home music reaches AudioController's music source, and the Settings music switch
/// mutes it, saved and still muted after a restart. J12: a watched reward ad on the results pays
/// bolts in AdvertisementSettings' range, once per visit. J19/J20: the Settings Facebook switch
/// logs in (AnalyticsManager.IsFacebookLogin) and out. Each starts the scene as the host does.
/// </summary>
public class AudioAdsFacebookTests : GameTest
{
    [Fact]
    public void HomeMusicPlaysOnTheMusicSourceAndTheMusicSwitchMutesItAfterARestartToo()
    {
        var sources = Boot();
        Assert.True(sources[0].isPlaying);
        Assert.Same(Settings<AudioSettings>.Instance[AudioMusicClip.Home], sources[0].clip);

        Click((Button)Get(Get(OpenSettings(), "musicSwitchOption"), "button"));
        Assert.True(sources[0].mute);

        Engine.NewScene();
        Manager.ResetAllManagers();
        sources = Boot();
        Assert.True(sources[0].mute);
        Assert.False(sources[1].mute);
    }

    [Fact]
    public void WatchedRewardAdPaysBoltsInTheSettingsRangeOncePerVisitOfTheResults()
    {
        Boot();
        // The results prefab holds a score level, and its menu button a Reward button with an
        // Animator and an icon.
        var results = Manager<ResourceManager>.Instance.Load<ScoreMenuRenderer>();
        SetOne(results, "scoreLevelEntities", ("maximum", ulong.MaxValue), ("ranking", Child(results, "ranking")),
            ("portrait", Child(results, "portrait", typeof(Image)).GetComponent<Image>()),
            ("defaultPortrait", Child(results, "defaultPortrait", typeof(Image)).GetComponent<Image>()));
        var menuButton = (ScoreMenuButton)Get(results, "menuButtonPrefab");
        var reward = Child(menuButton, "rewardButton", typeof(Button), typeof(Animator), typeof(Image));
        SetOne(menuButton, "buttons", ("type", ScoreMenuRenderer.MenuButton.Reward), ("button", reward.GetComponent<Button>()), ("icon", reward.GetComponent<Image>()));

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

    /// <summary>
    /// Makes the scene's root objects as the host does and runs it to the home screen; gives
    /// AudioController's music and effect source.
    /// </summary>
    private static AudioSource[] Boot()
    {
        var roots = Program.LoadScene();
        Engine.Wait(3);
        return roots.Single(r => r.name == "AudioController").GetComponents<AudioSource>();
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
        var button = Engine.FindByPath("menuButtonPrefab(Clone)/rewardButton");
        Assert.True(button != null, "the results show no Reward button");
        return button.GetComponent<Button>();
    }

    /// <summary>Clicks a shown, interactable button, then runs two frames.</summary>
    private static void Click(Button button)
    {
        Assert.True(button.gameObject.activeInHierarchy && button.interactable, button.name + " cannot be clicked");
        button.onClick.Invoke();
        Engine.Step(2);
    }

    /// <summary>A new object under the prefab part, with the components.</summary>
    private static GameObject Child(Component parent, string name, params Type[] components)
    {
        var child = new GameObject(name, components);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    /// <summary>Sets a prefab's array field to one element with the given field values.</summary>
    private static void SetOne(object target, string name, params (string, object)[] values)
    {
        var field = Field(target.GetType(), name);
        var element = Activator.CreateInstance(field.FieldType.GetElementType());
        foreach (var (key, value) in values) Set(element, key, value);
        var array = Array.CreateInstance(element.GetType(), 1);
        array.SetValue(element, 0);
        field.SetValue(target, array);
    }

    private static FieldInfo Field(Type type, string name)
    {
        for (; type != null; type = type.BaseType)
        {
            var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (field != null) return field;
        }
        throw new MissingFieldException(name);
    }

    private static object Get(object target, string name) { return Field(target.GetType(), name).GetValue(target); }

    private static void Set(object target, string name, object value) { Field(target.GetType(), name).SetValue(target, value); }
}
