using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J1: the scene's roots, created as the host creates them, boot to the home screen.</summary>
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
}
