using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The battle on the scene's battle rig: J4 (beat-timed taps clear groups, a group of four makes a
/// Square, a tap out of the beat costs time, a barrier tapped in the countdown leaves the board),
/// J5 (cleared groups hurt the enemy, a kill moves to the next stage and pays its bolts), J6 (the
/// enemy's strike at zero health ends in the results), and J14 (a chosen character is saved as its
/// colour's team member).
/// </summary>
public class BattleTests : GameTest
{
    [Fact]
    public void BeatWindowDecidesWhetherATapClearsItsGroupOrMisses()
    {
        StartBattle();
        var pair = Groups().First(g => g.Count == 2 || g.Count == 3);
        var single = Groups().First(g => g.Count == 1)[0];
        var locale = Settings<LocaleSettings>.Instance;

        // Before the beat window opens: a hint, nothing cleared.
        WaitForBeatWindow(false);
        Engine.Tap(pair[0]);
        Engine.Step();
        Assert.Equal(locale.ElementWrongTempo, Tip());
        Assert.Empty(ComboTexts());
        Engine.Wait(1f);

        // In the window a lone planet is refused and a group is cleared.
        WaitForBeatWindow(true);
        Engine.Tap(single);
        Engine.Step();
        Assert.Equal(locale.ElementSingleTouch, Tip());
        Assert.Empty(ComboTexts());
        Engine.Wait(1f);

        WaitForBeatWindow(true);
        Engine.Tap(pair[0]);
        Engine.Step();
        Assert.Equal(Enumerable.Repeat("GOOD", pair.Count), ComboTexts());

        // Once the countdown runs, a tap out of the window costs time.
        Engine.Wait(0.5f);
        WaitForBeatWindow(false);
        var health = HealthBar();
        Engine.Tap(Board().Values.First());
        Engine.Step();
        Assert.InRange(health - HealthBar(), Settings<EnemySettings>.Instance.TimeDecrease(1), Settings<EnemySettings>.Instance.TimeDecrease(1) + 4f);
    }

    [Fact]
    public void GroupOfFourToSevenTurnsTheTappedPlanetIntoASquare()
    {
        StartBattle();

        List<GameObject> group;
        for (int i = 0; (group = Groups().FirstOrDefault(g => g.Count >= 4 && g.Count < 8)) == null && i < 20; i++)
            Hit(Groups().First(g => g.Count == 2 || g.Count == 3));
        Hit(group);

        Assert.Same(Settings<GameSettings>.Instance.GetPlanetPrefab(BLOCK_DEFINE.SQUARE).GetComponent<SpriteRenderer>().sprite, group[0].transform.Find("PuzzlePlanet/Sp").GetComponent<SpriteRenderer>().sprite);
        Assert.False(group[0].transform.Find("PuzzlePlanet").GetComponent<SpriteRenderer>().enabled);
    }

    [Fact]
    public void RoundHurtsTheEnemyAndItsStrikeAtZeroHealthEndsInTheResults()
    {
        StartBattle();
        var health = Settings<EnemySettings>.Instance.Health(1);
        var group = Groups().First(g => g.Count >= 2 && g.Count < health);
        Hit(group);
        EndRound();
        Engine.Wait(1.5f);

        Assert.Equal((health - group.Count) / (float)health, Engine.FindByPath("EnemyController/healthSlider").GetComponent<Slider>().value, 3);
        // The enemy survived and strikes back with a full health bar of power.
        Engine.Wait(4f);
        Assert.Equal(Scene.Score, Manager<SceneManager>.Instance.Current);
        Assert.Equal(group.Count.ToString(), Engine.FindByPath("BattleController/score").GetComponent<Text>().text);
    }

    [Fact]
    public void KillMovesToTheNextStageAndPaysItsBolts()
    {
        StartBattle();
        Manager<BattleManager>.Instance.SetStage(3); // the first monster again, after two kills
        var enemies = Settings<EnemySettings>.Instance;
        var cleared = 0;
        while (cleared < enemies.Health(1))
        {
            var group = Groups().OrderByDescending(g => g.Count).First();
            Hit(group);
            cleared += group.Count;
        }
        var bolts = Manager<DataManager>.Instance.FreeLightenings;
        EndRound();
        // The team's attack, the kill, the hyperspace to the next monster and the overflow hit on it.
        Engine.Wait(8f);

        Assert.Equal(4u, Manager<BattleManager>.Instance.Stage.Id);
        Assert.Equal(Settings<LocaleSettings>.Instance.GetEnemyName(2), Engine.FindByPath("BattleController/stageName").GetComponent<Text>().text);
        Assert.Equal(bolts + (ulong)enemies.LighteningBonus(1), Manager<DataManager>.Instance.FreeLightenings);
        // The score is the damage dealt: each planet cleared, more for a long combo.
        var damage = int.Parse(Engine.FindByPath("BattleController/score").GetComponent<Text>().text);
        Assert.InRange(damage, cleared, cleared * 2);
        Assert.Equal((enemies.Health(1) + enemies.Health(2) - damage) / (float)enemies.Health(2), Engine.FindByPath("EnemyController/healthSlider").GetComponent<Slider>().value, 3);
    }

    [Fact]
    public void BarrierTappedInTheCountdownLeavesTheBoardAndHoldsTapsUntilTheDropEnds()
    {
        // The first monster made to drop barriers wherever it may, up to the board's most.
        Set(((Array)Get(Settings<EnemySettings>.Instance, "enemies")).GetValue(0), "barrierPermille", 1000u);
        StartBattle();
        var puzzle = Object.FindObjectOfType<PuzzleController>();
        for (int i = 0; i < 10 && Barriers().Count == 0; i++)
            Hit(Groups().First(g => g.Count == 2 || g.Count == 3)); // the countdown runs from the first
        Assert.NotEmpty(Barriers());

        WaitForBeatWindow(true);
        Engine.Tap(Board()[Barriers()[0]]);
        Engine.Step();
        Assert.True((bool)Get(puzzle, "setWaiting"), "taps are taken while the board drops");
        Engine.Wait(0.5f);
        Assert.False((bool)Get(puzzle, "setWaiting"));
        // The count that caps new barriers is the board's.
        Assert.Equal(Barriers().Count, (int)Get(puzzle, "nowBarrierNum"));
    }

    [Fact]
    public void ChosenCharacterIsSavedAsItsColoursTeamMember()
    {
        LoadScene(("UnitController", new[] { typeof(UnitController) }));
        Manager<DataManager>.Instance.Restart();
        Engine.Step();
        var units = Manager<UnitManager>.Instance;
        var chosen = units.GetUnits(UnitColor.Red).First(c => !c.DefaultTeamCharacter);

        Assert.False(units.SaveTeamMember(UnitColor.Red, chosen));
        chosen.Collected = 1; // drawn, as the gacha records it
        Assert.True(units.SaveTeamMember(UnitColor.Red, chosen));

        // Restart the program on the saved game.
        Engine.NewScene();
        Manager.ResetAllManagers();
        LoadScene(("UnitController", new[] { typeof(UnitController) }));
        Manager<DataManager>.Instance.Load();
        Engine.Step();
        Assert.Equal(chosen.Id, Manager<UnitManager>.Instance.GetTeamMembers()[UnitColor.Red].Id);
        Assert.True(Manager<UnitManager>.Instance.GetTeamMembers()[UnitColor.Yellow].DefaultTeamCharacter);
    }

    // ---- The battle rig ----

    /// <summary>The battle rig's root objects, as the host's scene lists them.</summary>
    private static readonly (string, Type[])[] Rig = Program.SceneRoots.SkipWhile(r => r.Item1 != "BattleController").ToArray();

    /// <summary>
    /// Loads the rig with what its scene and the prefabs hold, starts a new game, shows the team as
    /// the home screen does, presses Play and waits until the first enemy's entering clip is over
    /// and the board built.
    /// </summary>
    private static void StartBattle()
    {
        var roots = LoadScene(Rig);

        // The boot: a new save, the background and bolt views; then the home screen's team.
        Manager<DataManager>.Instance.Restart();
        Manager<ResourceManager>.Instance.Load<BackgroundViewRenderer>().Setup();
        Manager<ResourceManager>.Instance.Load<BoltViewRenderer>().Setup();
        Engine.Step();
        foreach (var member in Manager<UnitManager>.Instance.GetTeamMembers())
            roots[7].GetComponent<UnitRenderer>().Render(member.Value.GetModelObject().gameObject, (int)member.Key);
        Engine.Wait(0.6f);

        Manager<SceneManager>.Instance.Goto(Scene.Battle);
        Engine.Wait(2.5f);
        Assert.NotEmpty(Board());
    }

    // ---- What the player sees and does ----

    /// <summary>The board's planets by their cell (named "column_row").</summary>
    private static Dictionary<(int, int), GameObject> Board()
    {
        return Object.FindObjectOfType<PuzzleRenderer>().transform.Cast<Transform>()
            .Where(t => t.gameObject.activeSelf && t.name.Contains('_'))
            .ToDictionary(t => (int.Parse(t.name.Split('_')[0]), int.Parse(t.name.Split('_')[1])), t => t.gameObject);
    }

    /// <summary>The colour a planet shows, or null for a special planet.</summary>
    private static Sprite Colour(GameObject planet)
    {
        var renderer = planet.transform.Find("PuzzlePlanet").GetComponent<SpriteRenderer>();
        return renderer.enabled ? renderer.sprite : null;
    }

    /// <summary>The board's groups of linked planets of one colour, the first of each being where the search began.</summary>
    internal static List<List<GameObject>> Groups()
    {
        var board = Board();
        var seen = new HashSet<(int, int)>();
        var groups = new List<List<GameObject>>();
        foreach (var start in board.Keys.Where(k => Colour(board[k]) != null && seen.Add(k)))
        {
            var group = new List<GameObject>();
            var open = new Stack<(int, int)>(new[] { start });
            while (open.Count > 0)
            {
                var (x, y) = open.Pop();
                group.Add(board[(x, y)]);
                foreach (var next in new[] { (x + 1, y), (x - 1, y), (x, y + 1), (x, y - 1) })
                    if (board.ContainsKey(next) && Colour(board[next]) == Colour(board[start]) && seen.Add(next)) open.Push(next);
            }
            groups.Add(group);
        }
        return groups;
    }

    /// <summary>Taps the group's first planet in a beat window and waits until the board has refilled.</summary>
    internal static void Hit(List<GameObject> group)
    {
        WaitForBeatWindow(true);
        Engine.Tap(group[0]);
        Engine.Wait(0.5f);
    }

    /// <summary>Taps out of the beat until the countdown has run out and the mask covers the board.</summary>
    private static void EndRound()
    {
        var puzzle = Object.FindObjectOfType<PuzzleRenderer>();
        for (int i = 0; i < 20 && !puzzle.IsShowMask; i++)
        {
            WaitForBeatWindow(false);
            Engine.Tap(Board().Values.First());
            Engine.Step();
        }
        Assert.True(puzzle.IsShowMask);
    }

    /// <summary>The board's barriers by their cell.</summary>
    private static List<(int, int)> Barriers()
    {
        var colours = (int[,])Get(Object.FindObjectOfType<PuzzleController>(), "colorMaps");
        return Board().Keys.Where(k => colours[k.Item1, k.Item2] == (int)BLOCK_DEFINE.BARRIER).ToList();
    }

    private static string Tip() { return Engine.FindByPath("TipsRenderer/tipsText")?.GetComponent<Text>().text; }

    private static IEnumerable<string> ComboTexts() { return Object.FindObjectsOfType<Text>().Where(t => t.name == "Text_Combo").Select(t => t.text).ToList(); }

    /// <summary>The team's health bar, which the countdown drains.</summary>
    internal static float HealthBar() { return Engine.FindByPath("BattleController/unitHealthSlider").GetComponent<Slider>().value; }
}
