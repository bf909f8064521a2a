/*
 * Drives three debug rigs: the battle simulation runs as a child dotnet process fed commands on
 * standard input and is judged by its Test.json; the upgrade check gets an extra case and is
 * judged by console output; the animation viewer by its animator state and model children.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// The in-game test rigs: J30 the battle simulation to Test.json, J31 the character upgrade check,
/// J32 the animation viewer.
/// </summary>
public class DebugRigTests : GameTest
{
    [Fact]
    public void BattleSimulationWritesItsRecordToTestJson()
    {
        // Started as a player starts it, in a process of its own: the simulation drives the
        // process-wide managers as no scene does.
        var folder = Directory.CreateDirectory(Path.Combine(DataFolder, "simulation")).FullName;
        // Input is redirected to send commands; output and error so the child's text stays out of
        // the test run.
        var start = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (var argument in new[] { typeof(Program).Assembly.Location, "BigDataTest", "BattleLogic" }) start.ArgumentList.Add(argument);
        // GAME_DATA points the child at the same folder the record is read from below.
        start.Environment["GAME_DATA"] = folder;
        using (var host = Process.Start(start))
        {
            // Closing standard input after the two commands ends the child's input.
            host.StandardInput.Write("wait 1\nquit\n");
            host.StandardInput.Close();
            // Both streams are drained asynchronously so a full pipe cannot stall the child before
            // it exits.
            host.StandardOutput.ReadToEndAsync();
            host.StandardError.ReadToEndAsync();
            Assert.True(host.WaitForExit(60000));
        }

        var record = JsonDocument.Parse(File.ReadAllText(Path.Combine(folder, "Test.json"))).RootElement.GetProperty("records")[0];
        Assert.InRange(record.GetProperty("stage").GetInt32(), 1, 20);
        Assert.True(record.GetProperty("score").GetInt64() > 0);
    }

    [Fact]
    public void UpgradeCheckLogsEachCaseAndTheValuesThatDiffer()
    {
        // The rig's own cases, and one more that expects a level the character has not reached.
        var rig = LoadScene(("TestCharacterUpgradings", new[] { typeof(TestCharacterUpgradings) }))[0].GetComponent<TestCharacterUpgradings>();
        // cases keeps the rig's own array; after SetItems, element 0 of the field is the added
        // case, which is appended after them.
        var cases = (Array)Get(rig, "testCases");
        SetItems(rig, "testCases", new (string, object)[] { ("testCharacterId", 1u), ("setUnlockedNumber", 1UL), ("assertCharacterLevel", 99), ("assertCharacterRequirement", 2u),
            ("assertDefaultMember", true), ("assertDefaultUnlocked", true), ("assertCharacterUseable", true) });
        // The element type is read from the array, so the case type need not be named here.
        var all = Array.CreateInstance(cases.GetType().GetElementType(), cases.Length + 1);
        cases.CopyTo(all, 0);
        all.SetValue(((Array)Get(rig, "testCases")).GetValue(0), cases.Length);
        Set(rig, "testCases", all);
        var output = new StringWriter();
        var errors = new StringWriter();
        // Both console streams are captured for one frame and restored in finally, even if Step
        // throws.
        var (stdout, stderr) = (Console.Out, Console.Error);
        Console.SetOut(output);
        Console.SetError(errors);
        try { Engine.Step(); }
        finally { Console.SetOut(stdout); Console.SetError(stderr); }

        Assert.True(Settings<DebugSettings>.Instance.Enabled);
        Assert.Contains("=== Case 1: " + Manager<UnitManager>.Instance.Get(1).Name + " (1) ===", output.ToString());
        // The last case number equals the combined length, showing the appended case ran.
        Assert.Contains("=== Case " + all.Length + ": ", output.ToString());
        // Only the added case's level differs: the rig's own cases hold for the characters' tables.
        Assert.Contains("assertCharacterLevel failed!\n\tExpected: 99, but actually: 1", errors.ToString());
        Assert.True(System.Text.RegularExpressions.Regex.Matches(errors.ToString(), "failed!").Count == 1, errors.ToString());
    }

    [Fact]
    public void AnimationViewerCyclesStatesOnATapAndShowsTheNextModelOnItsButton()
    {
        var rig = LoadScene(("TestAnimationController", new[] { typeof(TestAnimationController) }))[0].GetComponent<TestAnimationController>();
        var characters = (GameObject)Get(rig, "characterContainer");
        var next = Engine.FindByPath("Button_NextCharacter");
        Engine.Step();

        Engine.Tap(characters);
        // One tap should move the animator from the default state to the next one in circular
        // order.
        var state = Elnedor.Unity.Utilities.EnumHelper.CircularNext(default(CharacterState)).ToString();
        Assert.True(characters.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state));
        Assert.True(characters.transform.Find("Ch001") != null);
        Engine.Tap(next);
        Engine.Step();
        Assert.True(characters.transform.Find("Ch001") == null);
        Assert.True(characters.transform.Find("Ch002") != null);
    }
}
