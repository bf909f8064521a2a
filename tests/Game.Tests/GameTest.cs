global using static SceneData;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh scene, fresh managers and an empty data folder. The managers and
/// the engine stand-in's scene are process-wide, so tests run one at a time.
/// </summary>
public abstract class GameTest
{
    /// <summary>The data folder (GAME_DATA), emptied before each test.</summary>
    protected static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA", DataFolder);
        if (Directory.Exists(DataFolder)) Directory.Delete(DataFolder, true);
        Directory.CreateDirectory(DataFolder);
        Engine.NewScene();
        Manager.ResetAllManagers();
        Resources.Made = PrefabData.Apply;
    }

    /// <summary>Creates root objects as the host's scene does, each with its components and the scene's values.</summary>
    protected static GameObject[] LoadScene(params (string, Type[])[] roots)
    {
        return Program.LoadScene(roots);
    }

    /// <summary>Makes the scene's root objects as the host does and runs it to the home screen; gives the roots.</summary>
    protected static GameObject[] Boot()
    {
        var roots = Program.LoadScene();
        Engine.Wait(3f);
        return roots;
    }

    /// <summary>
    /// Leaves the save of a player who has played a game and done the gacha and gift tutorials
    /// (with the progress made), then boots the scene on it as <see cref="Boot"/> does.
    /// </summary>
    protected static DataManager BootWithSave(Action<DataManager> progress = null)
    {
        LoadScene(("GameController", new[] { typeof(GameController) }), ("UnitController", new[] { typeof(UnitController) }));
        var data = Manager<DataManager>.Instance;
        data.Restart();
        data.HideButtonsBeforeFirstGame = false;
        data.ShowGachaTutorial = false;
        data.ShowGiftTutorial = false;
        progress?.Invoke(data);
        data.Save();
        Engine.NewScene();
        Manager.ResetAllManagers();
        Boot();
        return data;
    }

    /// <summary>The button at the path, which must be on screen.</summary>
    protected static Button ButtonAt(string path)
    {
        var found = Engine.FindByPath(path);
        Assert.True(found != null, path + " is not on screen");
        return found.GetComponent<Button>();
    }

    /// <summary>Clicks a shown, interactable button, then runs two frames.</summary>
    protected static void Click(Button button)
    {
        Assert.True(button.gameObject.activeInHierarchy && button.interactable, button.name + " cannot be clicked");
        button.onClick.Invoke();
        Engine.Step(2);
    }

    /// <summary>Runs frames until the beat window of the reference planet's clip is open, or closed.</summary>
    protected static void WaitForBeatWindow(bool open)
    {
        var puzzle = UnityEngine.Object.FindObjectOfType<PuzzleController>();
        for (int i = 0; i < 60 && (bool)Get(puzzle, "blockEnabled") != open; i++) Engine.Step();
        Assert.Equal(open, (bool)Get(puzzle, "blockEnabled"));
    }
}
