using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// J9: the pause button, Escape and the app losing focus pause the battle, closing or Escape
/// resumes it (its combo state machine and beat running again), Restart begins it again and Abandon
/// ends in the results. J10: the results show the round's numbers and the saved best, and their
/// confirm button goes home; J10/J12: Retry after dying past stage 15 goes on with the same battle,
/// and the results' slots follow their rules. J26: Escape on the home screen sends the app to the
/// back. Each starts the scene as the host does.
/// </summary>
public class PauseResultsTests : GameTest
{
    [Fact]
    public void PauseFromButtonEscapeOrLostFocusResumesRestartsOrAbandonsToTheResults()
    {
        BootHome();
        Click("playButton");
        EnemyShown();
        Click("UI_Tutorial(Clone)/closeButton"); // the first battle's help window
        HitAPair(); // the countdown drains the health bar from here on

        // Each way in shows the pause menu over a hidden board; closing it or Escape resumes.
        Click("pauseButton");
        Assert.True(Paused());
        Click("UI_Home(Clone)/closeButton");
        Assert.False(Paused());
        Escape();
        Assert.True(Paused());
        Escape();
        Assert.False(Paused());
        // The resumed battle's combo state machine runs again: an input between beats moves to the
        // attack phase, which the next beat resolves.
        Object.FindObjectOfType<BattleController>().OnInput();
        Assert.True(Manager<BattleManager>.Instance.IsAttackPhase());
        Engine.Wait(2f);
        Assert.True(Manager<BattleManager>.Instance.IsWaitingPhase());
        Engine.ApplicationPause(true);
        Engine.Wait(1f);
        Assert.True(Paused());
        Assert.InRange(BattleTests.HealthBar(), 1f, 999f);

        // Restart, confirmed, begins the battle again with a full health bar.
        Click("UI_Home(Clone)/restartButton");
        Click("UI_Window(Clone)/confirmButton");
        Assert.False(Paused());
        Assert.Equal(1000f, BattleTests.HealthBar());
        EnemyShown();

        // Abandon, confirmed, ends in the results, with no Retry even past stage 15.
        Manager<BattleManager>.Instance.SetStage(16);
        Click("pauseButton");
        Click("UI_Home(Clone)/abandonButton");
        Click("UI_Window(Clone)/confirmButton");
        Engine.Wait(5f);
        Assert.Equal(Scene.Score, Manager<SceneManager>.Instance.Current);
        Assert.Equal(new[] { "Reward" }, Slots(Engine.FindByPath("UI_Score(Clone)/menuButtonContainer")));
    }

    [Fact]
    public void ResultsShowTheRoundAndTheBestWhichIsSavedAndConfirmGoesHome()
    {
        BootHome();
        // A round that beat the best, with the numbers the battle leaves (unsaved).
        Round(1200, 1200, 5, 7);
        Assert.Equal(new[] { "1200", "5", "7", "1200", null }, new[] { "scoreText", "comboNumberText", "lighteningNumberText", "newBestScore", "normalBestScore" }.Select(Shown));

        Click("UI_Score(Clone)/confirmButton");
        Assert.Equal(Scene.Main, Manager<SceneManager>.Instance.Current);
        Assert.NotNull(Engine.FindByPath("UI_Home(Clone)/playButton"));

        // Restart the program on the saved game: a lower round shows the saved best.
        Engine.NewScene();
        Manager.ResetAllManagers();
        BootHome();
        Round(120, Manager<DataManager>.Instance.HighestScore, 0, 0);
        Assert.Equal(new[] { "120", "1200", null }, new[] { "scoreText", "normalBestScore", "newBestScore" }.Select(Shown));
    }

    [Fact]
    public void RetryAfterDyingPastStageFifteenWatchesTheAdAndGoesOnWithTheSameEnemyOnce()
    {
        BootHome();
        Click("playButton");
        EnemyShown();
        Click("UI_Tutorial(Clone)/closeButton");
        Manager<BattleManager>.Instance.SetStage(16); // where the kills of a long game lead
        HitAPair();
        // The countdown runs out; the enemy survives the team's attack and its strike ends the game.
        Engine.Wait(25f);
        Assert.Equal(Scene.Score, Manager<SceneManager>.Instance.Current);
        var score = Manager<DataManager>.Instance.CurrentScore;
        var enemyHealth = Manager<BattleManager>.Instance.Enemy.CurrentHealth;

        // The ad, then the same enemy with the health it had, the team's full again; once a game.
        Click("UI_MenuButton(Clone)/Retry");
        Engine.Wait(4f);
        Assert.Equal(Scene.Battle, Manager<SceneManager>.Instance.Current);
        Assert.Equal(16u, Manager<BattleManager>.Instance.Stage.Id);
        Assert.Equal(enemyHealth, Manager<BattleManager>.Instance.Enemy.CurrentHealth);
        Assert.Equal(1000f, BattleTests.HealthBar());
        Assert.Equal(score, Manager<DataManager>.Instance.CurrentScore);
        Assert.False(Object.FindObjectOfType<BattleController>().IsRetryAvailable());
    }

    [Fact]
    public void ResultsOfferRetryElseDoubleElseRewardThenGachaElseRating()
    {
        BootHome();
        // Slot 2: Retry past stage 15, else Double for more than 50 bolts, else the plain reward.
        Assert.Equal(new[] { "Retry" }, Slots(Round(100, 200, 0, 51, 16)));
        Assert.Equal(new[] { "Double" }, Slots(Round(100, 200, 0, 51, 15)));
        Assert.Equal(new[] { "Reward" }, Slots(Round(100, 200, 0, 50, 1)));
        // Slot 3: Rating for a new best over 1000 while the gacha is not offered (its tutorial is
        // still to come), Gacha once it is done and the bolts pay a draw.
        Assert.Equal(new[] { "Reward", "Rating" }, Slots(Round(1001, 1001, 0, 0, 1)));
        Assert.Equal(new[] { "Reward" }, Slots(Round(1000, 1000, 0, 0, 1)));
        var data = Manager<DataManager>.Instance;
        data.ShowGachaTutorial = data.ShowGiftTutorial = false;
        data.FreeLightenings = Settings<GachaSettings>.Instance.CostPerDraw;
        Assert.Equal(new[] { "Reward", "Gacha" }, Slots(Round(1001, 1001, 0, 0, 1)));
    }

    [Fact]
    public void EscapeOnTheHomeScreenSendsTheAppToTheBack()
    {
        BootHome();
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try { Escape(); }
        finally { Console.SetOut(console); }

        Assert.Contains("moveTaskToBack", output.ToString());
        Assert.Equal(Scene.Main, Manager<SceneManager>.Instance.Current);
    }

    /// <summary>Loads the host's scene and runs it to the home screen.</summary>
    private static void BootHome()
    {
        Boot();
        Assert.Equal(Scene.Main, Manager<SceneManager>.Instance.Current);
    }

    // ---- What the player sees and does ----

    /// <summary>Waits until the enemy's entering clip is over; then the board is in.</summary>
    private static void EnemyShown()
    {
        Engine.Wait(1.5f);
        Assert.Equal(Scene.Battle, Manager<SceneManager>.Instance.Current);
    }

    /// <summary>Whether the pause menu is shown over a hidden board.</summary>
    private static bool Paused()
    {
        var menu = Engine.FindByPath("UI_Home(Clone)/abandonText");
        var board = Object.FindObjectOfType<PuzzleRenderer>().transform.Cast<Transform>().Any(t => t.name.Contains('_') && t.gameObject.activeSelf);
        Assert.Equal(menu != null, !board);
        if (menu != null) Assert.Equal(Settings<LocaleSettings>.Instance.MenuAbandonText, menu.GetComponent<Text>().text);
        Assert.Equal(menu != null ? Scene.Pause : Scene.Battle, Manager<SceneManager>.Instance.Current);
        return menu != null;
    }

    /// <summary>Ends a round on the stage with the numbers as the battle leaves them in the data, then waits for the results.</summary>
    private static GameObject Round(ulong score, ulong best, ulong combos, ulong bolts, uint stage = 1)
    {
        if (Manager<SceneManager>.Instance.Current == Scene.Score) Click("UI_Score(Clone)/confirmButton");
        var data = Manager<DataManager>.Instance;
        data.CurrentScore = score;
        data.HighestScore = best;
        data.RoundCombo = combos;
        data.RoundLightenings = bolts;
        Manager<BattleManager>.Instance.SetStage(stage);
        Manager<SceneManager>.Instance.Goto(Scene.Score);
        Engine.Wait(4f);
        return Engine.FindByPath("UI_Score(Clone)/menuButtonContainer");
    }

    /// <summary>The kind of each menu button shown after the quest's, in order.</summary>
    private static string[] Slots(GameObject menu)
    {
        return menu.transform.Cast<Transform>().Skip(1).Select(slot => slot.Cast<Transform>().Single(b => b.gameObject.activeSelf && Enum.IsDefined(typeof(ScoreMenuRenderer.MenuButton), b.name)).name).ToArray();
    }

    /// <summary>Taps a group of one colour in a beat window, as the battle tests do.</summary>
    private static void HitAPair()
    {
        BattleTests.Hit(BattleTests.Groups().First(g => g.Count >= 2));
    }

    private static void Escape()
    {
        Input.PressEscape();
        Engine.Wait(1f);
    }

    /// <summary>Clicks the shown, interactable button at the path, then waits a second.</summary>
    private static void Click(string path)
    {
        var button = Engine.FindByPath(path)?.GetComponent<Button>();
        Assert.True(button != null && button.interactable, path + " cannot be clicked");
        button.onClick.Invoke();
        Engine.Wait(1f);
    }

    private static string Shown(string name) { return Engine.FindByPath("UI_Score(Clone)/" + name)?.GetComponent<Text>().text; }
}
