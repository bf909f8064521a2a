using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J1: the scene's roots, created as the host creates them, boot to the home screen. J28: the
/// first start is reported to the analytics as a registration, a later one not.
/// </summary>
public class BootTests : GameTest
{
    [Fact]
    public void SceneBootsThroughTheIntroToTheHomeScreenWithANewSave()
    {
        Boot();

        Assert.Equal(Scene.Main, Manager<SceneManager>.Instance.Current);
        Assert.True(File.Exists(Path.Combine(Game.persistentDataPath, "game.sav")));
        var texts = Object.FindObjectsOfType<Text>().Select(t => t.text).ToList();
        Assert.Contains(Settings<LocaleSettings>.Instance.MenuGachaText, texts);
        Assert.Null(Object.FindObjectOfType<GameIntroductionRenderer>());
    }

    [Fact]
    public void OnlyTheFirstStartIsReportedAsARegistration()
    {
        int Registrations() => Facebook.Unity.FB.LoggedAppEvents.Count(e => e.Contains(Facebook.Unity.AppEventName.CompletedRegistration));
        var before = Registrations();
        Boot();
        Assert.Equal(before + 1, Registrations());

        Engine.NewScene();
        Manager.ResetAllManagers();
        Boot();
        Assert.Equal(before + 1, Registrations());
    }
}
