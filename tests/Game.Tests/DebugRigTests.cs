using System;
using System.IO;
using System.Text.Json;
using UnityEngine;
using Xunit;

/// <summary>The in-game test rigs: J30 the battle simulation to Test.json, J31 the character upgrade check.</summary>
public class DebugRigTests : GameTest
{
    [Fact]
    public void BattleSimulationWritesItsRecordToTestJson()
    {
        File.Delete("Test.json");
        LoadScene(("BigDataTest", new[] { typeof(BigDataTest), typeof(BattleLogic) }));
        Engine.Step();

        var record = JsonDocument.Parse(File.ReadAllText("Test.json")).RootElement.GetProperty("records")[0];
        Assert.InRange(record.GetProperty("stage").GetInt32(), 1, 3);
        Assert.True(record.GetProperty("score").GetInt64() > 0);
        File.Delete("Test.json");
    }

    [Fact]
    public void UpgradeCheckLogsEachCaseAndTheValuesThatDiffer()
    {
        var rig = LoadScene(("TestCharacterUpgradings", new[] { typeof(TestCharacterUpgradings) }))[0].GetComponent<TestCharacterUpgradings>();
        SetItems(rig, "testCases", new (string, object)[] { ("testCharacterId", 1u), ("setUnlockedNumber", 1UL), ("assertCharacterLevel", 99),
            ("assertDefaultMember", true), ("assertDefaultUnlocked", true), ("assertCharacterUseable", true) });
        var output = new StringWriter();
        var errors = new StringWriter();
        var (stdout, stderr) = (Console.Out, Console.Error);
        Console.SetOut(output);
        Console.SetError(errors);
        try { Engine.Step(); }
        finally { Console.SetOut(stdout); Console.SetError(stderr); }

        Assert.True(Settings<DebugSettings>.Instance.Enabled);
        Assert.Contains("=== Case 1: " + Manager<UnitManager>.Instance.Get(1).Name + " (1) ===", output.ToString());
        Assert.Contains("assertCharacterLevel failed!\n\tExpected: 99, but actually: 1", errors.ToString());
        Assert.DoesNotContain("assertDefaultMember failed!", errors.ToString());
    }
}
