using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// J2: the home screen of a player who has played shows the Gacha, Gift, Ranking and Setting
/// buttons, and a tapped team member opens the team view on that member. J16: green planets
/// cleared in games (UnitManager.Load's subscriptions) unlock and then level their character,
/// shown on the unlock screen before the results. J8: in battle, the help button opens the
/// tutorial until Escape, and the quest button shows the quest in a message window. J29: the
/// debug drawer's character button gives the chosen character the chosen level.
/// </summary>
public class HomeUpgradeDebugTests : GameTest
{
    private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    [Fact]
    public void PlayedHomeScreenShowsItsButtonsAndATappedTeamMemberOpensTheTeamView()
    {
        BootWithSave(assets: () =>
        {
            // The team view's character grids sit in its scroll view.
            var team = Manager<ResourceManager>.Instance.Load<TeamViewRenderer>();
            Set(team, "characterGridContainer", Child(((Component)Get(team, "fixableSnapScrollview")).gameObject, "content"));
        });
        var home = Object.FindObjectOfType<MainSceneRenderer>();
        foreach (var button in new[] { "gachaButton", "giftButton", "rankingButton", "settingButton" })
            Assert.True(((Button)Get(home, button)).gameObject.activeInHierarchy, button + " is hidden");

        Engine.Tap(Engine.FindByPath("UnitRenderer/Character03(Clone)")); // the green member
        Engine.Wait(2f);
        Assert.Equal(Scene.Team, Manager<SceneManager>.Instance.Current);
        var team = Object.FindObjectOfType<TeamViewRenderer>();
        Assert.True(team != null, "the team view did not open");
        Assert.Equal(Manager<UnitManager>.Instance.Get(3).Name, ((Text)Get(Get(team, "characterStatsView"), "nameText")).text);
    }

    [Fact]
    public void PlanetsClearedInGamesUnlockAndLevelTheirCharacterOnAScreenBeforeTheResults()
    {
        Program.LoadScene();
        ResultsPrefab();
        Engine.Wait(3f);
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
        BootWithSave(data => { data.ShowQuestTutorial = false; data.ShowBattleTutorial = false; }, BattlePrefabs);
        BattleSceneData();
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
        Program.LoadScene();
        Engine.Wait(3f);
        Manager<ResourceManager>.Instance.Load<GameDebuggerRenderer>().Setup();
        var drawer = Object.FindObjectOfType<GameDebuggerRenderer>();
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

    /// <summary>Leaves the save of a player who has played a game and done the gacha and gift tutorials, then boots the scene on it.</summary>
    private static void BootWithSave(Action<DataManager> progress = null, Action assets = null)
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
        assets?.Invoke();
        Program.LoadScene();
        Engine.Wait(3f);
    }

    /// <summary>The board's planet prefab (a renderer with its sprite as first child) and the enemy prefabs' tags.</summary>
    private static void BattlePrefabs()
    {
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        var planet = Child(prefabs, "Planet", typeof(Animator), typeof(PlanetRenderer));
        var sprite = Child(planet, "PuzzlePlanet", typeof(SpriteRenderer));
        sprite.transform.SetAsFirstSibling();
        Set(planet.GetComponent<PlanetRenderer>(), "planet", sprite.GetComponent<SpriteRenderer>());
        Set(Settings<GameSettings>.Instance, "referencePlanetPrefab", planet);
        for (uint id = 1; id <= 3; id++)
        {
            var path = Settings<EnemySettings>.Instance.ModelPrefabFilename(id);
            Set(id == 3 ? (object)Resources.Load<BossModelObject>("Prefabs/Enemies/" + path) : Resources.Load<MonsterModelObject>("Prefabs/Monsters/" + path), "modelObjectTag", id);
        }
    }

    /// <summary>What the scene's battle rig holds: each battle effect with its (blank) prefab, and a music setting.</summary>
    private static void BattleSceneData()
    {
        var info = typeof(EffectController).GetNestedType("EffectInfo", Fields);
        var effects = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(info));
        foreach (BattleEffect effect in Enum.GetValues(typeof(BattleEffect)))
        {
            var item = Activator.CreateInstance(info, true);
            Set(item, "Effect", effect);
            Set(item, "Prefab", Resources.Load<GameObject>("Prefabs/Effects/" + effect));
            effects.Add(item);
        }
        Set(Object.FindObjectOfType<EffectController>(), "effects", effects);
        Set(Object.FindObjectOfType<BattleLogic>(), "musicSettings", new List<BattleLogic.MusicSetting> { new BattleLogic.MusicSetting { Level = 1 } });
    }

    /// <summary>The results prefab holds one score level, with its ranking group and portraits.</summary>
    private static void ResultsPrefab()
    {
        var results = Manager<ResourceManager>.Instance.Load<ScoreMenuRenderer>();
        var field = typeof(ScoreMenuRenderer).GetField("scoreLevelEntities", Fields);
        var level = Activator.CreateInstance(field.FieldType.GetElementType());
        foreach (var (name, value) in new (string, object)[] { ("maximum", ulong.MaxValue), ("ranking", Child(results.gameObject, "ranking")),
            ("portrait", Child(results.gameObject, "portrait", typeof(Image)).GetComponent<Image>()), ("defaultPortrait", Child(results.gameObject, "defaultPortrait", typeof(Image)).GetComponent<Image>()) })
            level.GetType().GetField(name).SetValue(level, value);
        var levels = Array.CreateInstance(level.GetType(), 1);
        levels.SetValue(level, 0);
        field.SetValue(results, levels);
    }

    private static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        var child = new GameObject(name, components);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    private static Button ButtonAt(string path)
    {
        var found = Engine.FindByPath(path);
        Assert.True(found != null, path + " is not on screen");
        return found.GetComponent<Button>();
    }

    private static void Set(object target, string field, object value) { target.GetType().GetField(field, Fields).SetValue(target, value); }

    private static object Get(object target, string field)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var info = type.GetField(field, Fields | BindingFlags.DeclaredOnly);
            if (info != null) return info.GetValue(target);
        }
        throw new MissingFieldException(field);
    }
}
