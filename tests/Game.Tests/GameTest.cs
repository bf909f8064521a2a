using System;
using System.IO;
using UnityEngine;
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
    }

    /// <summary>Creates root objects as the scene would, each with its components.</summary>
    protected static GameObject[] LoadScene(params (string, Type[])[] roots)
    {
        return Engine.LoadScene(roots);
    }
}
