using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// J2: the home screen of a player who has played shows the Gacha, Gift, Ranking and Setting
/// buttons, a window's mask answers once, and a tapped team member opens the team view on that
/// member. J16: green planets cleared in games (UnitManager.Load's subscriptions) unlock and then
/// level their character, shown on the unlock screen before the results. J8: in battle, the help
/// button opens the tutorial until Escape, and the quest button shows the quest in a message
/// window. J29: the debug drawer's character button gives the chosen character the chosen level.
/// </summary>
public class HomeUpgradeDebugTests : GameTest
{
    [Fact]
    public void PlayedHomeScreenShowsItsButtonsAndATappedTeamMemberOpensTheTeamView()
    {
        BootWithSave();
        var home = Object.FindObjectOfType<MainSceneRenderer>();
        foreach (var button in new[] { "gachaButton", "giftButton", "rankingButton", "settingButton" })
            Assert.True(((Button)Get(home, button)).gameObject.activeInHierarchy, button + " is hidden");

        // A window's mask runs its handler once, however often it is tapped while the window closes.
        var handled = 0;
        var window = ModalWindowHelper.Open(Manager<ResourceManager>.Instance.Load<MessageWindowRenderer>().Setup(MessageWindowRenderer.Content.Facebook, () => handled++));
        var mask = (Button)Get(window, "mask");
        mask.onClick.Invoke();
        mask.onClick.Invoke();
        Engine.Wait(1f);
        Assert.Equal(1, handled);

        Engine.Tap(Engine.FindByPath("UnitRenderer/Ch003(Clone)")); // the green member
        Engine.Wait(2f);
        Assert.Equal(Scene.Team, Manager<SceneManager>.Instance.Current);
        var team = Object.FindObjectOfType<TeamViewRenderer>();
        Assert.True(team != null, "the team view did not open");
        Assert.Equal(Manager<UnitManager>.Instance.Get(3).Name, ((Text)Get(Get(team, "characterStatsView"), "nameText")).text);
    }

    [Fact]
    public void PlanetsClearedInGamesUnlockAndLevelTheirCharacterOnAScreenBeforeTheResults()
    {
        Boot();
        var events = Manager<EventManager>.Instance;
        var green = Manager<UnitManager>.Instance.Get(7); // levels at 30, 30+70, ... cleared green planets

        // The puzzle reports each cleared group by colour.
        events.OnPlanetEliminated(UnitColor.Green, 20);
        events.OnPlanetEliminated(UnitColor.Red, 10);
        Engine.Step();
        Assert.Null(Object.FindObjectOfType<AchievementHintRenderer>());
        events.OnPlanetEliminated(UnitColor.Green, 10);
        Engine.Step();
        Assert.True(Object.FindObjectOfType<AchievementHintRenderer>() != null, "no hint on the unlock");
        Assert.False(green.Useable); // counted, saved at the game's end
        ShowsUnlockThenResults(green, 1);

        // The next game counts on from the saved progress.
        Manager<SceneManager>.Instance.Goto(Scene.Main);
        Engine.Wait(2f);
        events.OnPlanetEliminated(UnitColor.Green, 70);
        ShowsUnlockThenResults(green, 2);
    }

    [Fact]
    public void BattleHelpShowsTheTutorialUntilEscapeAndTheQuestButtonShowsTheQuest()
    {
        BootWithSave(data => { data.ShowQuestTutorial = false; data.ShowBattleTutorial = false; });
        Manager<SceneManager>.Instance.Goto(Scene.Battle);
        Engine.Wait(2f);
        var help = ButtonAt("SceneController/helpButton");
        var quest = ButtonAt("SceneController/questButton");

        help.onClick.Invoke();
        Engine.Step();
        Assert.True(Object.FindObjectOfType<TutorialWindowRenderer>() != null, "no tutorial");
        Assert.False(quest.interactable);
        Input.PressEscape();
        Engine.Step(2);
        Assert.Null(Object.FindObjectOfType<TutorialWindowRenderer>());
        Assert.True(quest.interactable);

        quest.onClick.Invoke();
        Engine.Step();
        var window = Object.FindObjectOfType<MessageWindowRenderer>();
        Assert.Equal(Settings<LocaleSettings>.Instance.ModalQuestTitle, ((Text)Get(window, "titleText")).text);
        Assert.Equal(Manager<QuestManager>.Instance.Quest.Description, ((Text)Get(window, "messageText")).text);
        Assert.False(help.interactable);
        ((Button)Get(window, "confirmButton")).onClick.Invoke();
        Engine.Wait(1.5f);
        Assert.Null(Object.FindObjectOfType<MessageWindowRenderer>());
        Assert.True(help.interactable);
    }

    [Fact]
    public void DebugDrawerGivesTheChosenCharacterTheChosenLevel()
    {
        Settings<DebugSettings>.Instance.ForceDebugMode();
        Boot();
        var drawer = Object.FindObjectOfType<GameDebuggerRenderer>();
        Assert.True(drawer != null, "debug mode opened no drawer");
        var green = Manager<UnitManager>.Instance.Get(7); // levels at 30, 30+70, 30+70+150... green planets

        var selector = (Dropdown)Get(drawer, "characterSelectorDropdown");
        selector.value = selector.options.FindIndex(option => option.text == green.Name);
        ((Dropdown)Get(drawer, "characterLevelDropdown")).value = 2;
        ((Button)Get(drawer, "characterConfirmButton")).onClick.Invoke();
        Assert.Equal(2, green.Level);
        Assert.Equal(100UL, green.Collected);
    }

    // ---- Helpers ----

    /// <summary>Ends the game; the unlock screen shows the character at its new level until confirmed, then the results open.</summary>
    private static void ShowsUnlockThenResults(CharacterModel character, int level)
    {
        Manager<BattleManager>.Instance.ResetCurrentStage(); // as the battle does when it starts
        Manager<SceneManager>.Instance.Goto(Scene.Score);
        Engine.Wait(3f);
        var unlock = Object.FindObjectOfType<CharacterUnlockRenderer>();
        Assert.True(unlock != null, "no unlock screen");
        var stats = Get(unlock, "characterStatsView");
        Assert.Equal(character.Name, ((Text)Get(stats, "nameText")).text);
        Assert.Equal(LocaleSettings.Format(Settings<LocaleSettings>.Instance.LocaleLevelFormat, new Dictionary<string, string> { { "$level", level.ToString() } }),
            ((Text)Get(stats, "levelText")).text);
        Assert.Null(Object.FindObjectOfType<ScoreMenuRenderer>());

        ((Button)Get(unlock, "confirmButton")).onClick.Invoke();
        Engine.Wait(3f);
        Assert.Null(Object.FindObjectOfType<CharacterUnlockRenderer>());
        Assert.True(Object.FindObjectOfType<ScoreMenuRenderer>() != null, "the results did not open");
    }
}
