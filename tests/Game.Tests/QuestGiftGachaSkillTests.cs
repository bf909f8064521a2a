/*
 * Tests that drive the game's managers through their singletons after loading a scene or booting a
 * save, then check the counters and timestamps kept in DataManager. Cooldowns are not waited out:
 * each test moves the stored timestamp back by the interval and assigns the array back through the
 * property. UI steps invoke button clicks found by path, and Engine.Step or Engine.Wait runs
 * frames so the reactions happen. The achievement test reads its result from console output, which
 * it redirects and then restores.
 */
using System;
using System.IO;
using System.Linq;
using Elnedor.Unity.Notifications;
using Elnedor.Unity.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J11 quests (progress from the puzzle's events, claim, cooldown), J18 the free gift and its
/// reminder, J13 the gacha draw, J7 a full team's skill and J21 a counted achievement.
/// </summary>
public class QuestGiftGachaSkillTests : GameTest
{
    [Fact]
    public void QuestCountsPuzzleEventsOfOneRoundPaysWhenClaimedThenCoolsDown()
    {
        LoadScene(("GameController", new[] { typeof(GameController) }));
        // One frame runs on the loaded controller before the save data is restarted.
        Engine.Step();
        var data = Manager<DataManager>.Instance;
        data.Restart();
        var bolts = data.FreeLightenings;
        var quests = Manager<QuestManager>.Instance;
        Assert.True(quests.IsNextQuestAvailable);

        quests.Start(1); // clear 20 red planets in one round, for 10 bolts
        // Worked count: 19 red, then the round reset sets it back to zero, then 19 red and 5 blue
        // (which do not count) leave it at 19, and the final red reaches exactly 20.
        quests.OnEliminate(QuestArgument.RedPlanet, 19);
        quests.OnReset(QuestType.Round); // a new battle starts the count again
        quests.OnEliminate(QuestArgument.RedPlanet, 19);
        quests.OnEliminate(QuestArgument.BluePlanet, 5);
        Assert.False(quests.IsQuestFinished);
        quests.OnEliminate(QuestArgument.RedPlanet, 1);
        Assert.True(quests.IsQuestFinished);

        // Finish on the results screen, as FinishCurrentQuest does.
        Manager<EventManager>.Instance.OnQuestFinished();
        quests.Finish();
        Assert.Equal(bolts + 10, data.FreeLightenings);
        Assert.Equal(1UL, data.QuestFinishedCount);
        Assert.False(quests.IsNextQuestAvailable);
        // About 30 minutes of cooldown remain; the lower bound leaves room for the time the test
        // takes.
        Assert.InRange(quests.NextQuestRemaining.TimeOfDay.TotalMinutes, 29.9, 30.0);

        var finished = data.QuestFinishedTimestamps;
        // Moving the first finish timestamp back by the full 30 minutes ends the cooldown at once.
        finished[0] -= TimeSpan.FromMinutes(30).Ticks;
        data.QuestFinishedTimestamps = finished;
        Assert.True(quests.IsNextQuestAvailable);
    }

    [Fact]
    public void FirstGiftPaysAtOnceRemindsAndTheNextWaitsForItsInterval()
    {
        var data = BootWithSave();
        var bolts = data.FreeLightenings;
        var gift = ButtonAt("UI_Home(Clone)/giftButton");
        Assert.True(gift.interactable);

        gift.onClick.Invoke();
        Engine.Step();
        // The first gift pays at once, between 10 and 20 bolts inclusive.
        Assert.InRange(data.FreeLightenings - bolts, 10UL, 20UL);
        Assert.False(gift.interactable);
        // Right after the claim the countdown shows one second under the hour-long interval.
        Assert.Equal("00:59:59", Engine.FindByPath("UI_Home(Clone)/giftText").GetComponent<Text>().text);

        ButtonAt("UI_Window(Clone)/confirmButton").onClick.Invoke(); // yes to the reminder
        Engine.Step();
        var reminder = Singleton<LocalNotificationManager>.Instance.Scheduled.Single();
        // The single scheduled reminder falls 59 to 60 minutes from now.
        Assert.InRange((reminder.Time - DateTime.UtcNow).TotalMinutes, 59.0, 60.0);

        var received = data.GiftReceivedTimestamps;
        // After the claim timestamp is moved back an hour, one frame is enough to enable the
        // button again.
        received[0] -= TimeSpan.FromHours(1).Ticks;
        data.GiftReceivedTimestamps = received;
        Engine.Step();
        Assert.True(gift.interactable);
    }

    [Fact]
    public void GachaDrawSpendsPaidBoltsFirstAndCountsTheDrawnCharacter()
    {
        // Worked cost: the draw takes 10 bolts, 4 of them from the paid balance first and 6 from
        // the free one, so 20 free becomes 14.
        var data = BootWithSave(d => { d.PaidLightenings = 4; d.FreeLightenings = 20; });
        var units = Manager<UnitManager>.Instance;
        var pool = new uint[] { 1, 2, 3, 4, 5 };
        // Summed as long over the five ids, so the draw must raise exactly one character's count
        // by one.
        var before = pool.Sum(id => (long)units.Get(id).Collected);

        ButtonAt("UI_Home(Clone)/gachaButton").onClick.Invoke();
        Engine.Wait(1f);
        ButtonAt("UI_Gacha(Clone)/confirmButton").onClick.Invoke();
        Assert.Equal(0UL, data.PaidLightenings);
        Assert.Equal(14UL, data.FreeLightenings);
        Assert.Equal(before + 1, pool.Sum(id => (long)units.Get(id).Collected));

        Engine.Wait(2f);
        // Two seconds after the draw, the game is in the Team scene, offering another draw.
        Assert.Equal(Scene.Team, Manager<SceneManager>.Instance.Current);
        var again = Engine.FindByPath("UI_Character(Clone)/confirmText");
        Assert.Equal(Settings<LocaleSettings>.Instance.ElementGachaAgain, again?.GetComponent<Text>().text);
    }

    [Fact]
    public void FullTeamGivesItsSkillAndAMixedTeamNone()
    {
        LoadScene(("GameController", new[] { typeof(GameController) }), ("UnitController", new[] { typeof(UnitController) }));
        Engine.Step();
        Manager<DataManager>.Instance.Restart();
        var units = Manager<UnitManager>.Instance;
        var skills = Manager<SkillManager>.Instance;

        skills.SetTeam(units.Team); // as BattleController.StartBattle does
        // The starting team gives a Lightening bonus of 50 on a base of 100 and no Attack bonus.
        Assert.Equal(50f, skills.Apply(Skill.Lightening, 100f));
        Assert.Equal(0f, skills.Apply(Skill.Attack, 100f));

        // SetTeam runs before each save, so after the loop the skill manager holds the team as it
        // was before the last member was saved.
        foreach (var member in units.GetByTeam(2))
        {
            skills.SetTeam(units.Team);
            // Collected is set to the first entry of the character's level table, and
            // SaveTeamMember must accept the member into its colour's slot.
            member.Collected = Settings<CharacterSettings>.Instance.LevelUpgradeTable(member.Id)[0];
            Assert.True(units.SaveTeamMember(member.Color, member));
        }
        Assert.Equal(0f, skills.Apply(Skill.Lightening, 100f)); // three of team 2 and one of team 1: no skill
        skills.SetTeam(units.Team);
        // Refreshed after the last save, the team's Attack skill gives 30 on 150, compared to
        // three decimal places.
        Assert.Equal(30f, skills.Apply(Skill.Attack, 150f), 3);
    }

    [Fact]
    public void CountedAchievementIsReportedOnceItsCountIsReached()
    {
        LoadScene(("GameController", new[] { typeof(GameController) }));
        Manager<DataManager>.Instance.Restart();
        var gameCenter = Manager<GameCenterManager>.Instance;
        // A bare Runner hosts the manager's coroutines before sign-in.
        gameCenter.Start(new GameObject("host").AddComponent<Runner>());
        gameCenter.Authenticate(false);
        var output = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            // Nine reports of one are not enough to report the achievement, even after three
            // frames.
            for (var i = 0; i < 9; i++) gameCenter.UpdateRecordAchievement(GameCenterAchievementMethod.FourinOne, 1);
            Engine.Step(3);
            Assert.DoesNotContain("gpgs-achievement achievement_fourinone", log.ToString());
            gameCenter.UpdateRecordAchievement(GameCenterAchievementMethod.FourinOne, 1);
            Engine.Step(3);
        }
        finally { Console.SetOut(output); }
        // The tenth report reaches the count and the achievement is reported at 100.
        Assert.Contains("gpgs-achievement achievement_fourinone 100", log.ToString());
    }
}
