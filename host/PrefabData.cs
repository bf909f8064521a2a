// What the game's prefab and data asset files hold that a job reads (Unity's prefab files are not
// written): given once to each path as Resources.Load first makes it (Resources.Made).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static SceneData;
using Object = UnityEngine.Object;

/// <summary>The prefabs' and data assets' contents, by path.</summary>
public static class PrefabData
{
    /// <summary>The planet picture of each colour, shared by the characters of that colour.</summary>
    private static readonly Dictionary<UnitColor, Sprite> planets = new Dictionary<UnitColor, Sprite>();

    /// <summary>Gives the new prefab or data asset at the path what its file holds.</summary>
    public static void Apply(string path, Object asset)
    {
        var prefab = asset as GameObject;
        var folder = path.Substring(0, path.LastIndexOf('/') + 1);
        var name = path.Substring(folder.Length);
        if (asset is GameSettings settings)
        {
            Set(settings, "referencePlanetPrefab", Resources.Load<GameObject>("Prefabs/Planets/Planet"));
            foreach (var special in new[] { "square", "cross", "sameColor", "barrier" })
                Set(settings, special + "PlanetPrefab", Resources.Load<GameObject>("Prefabs/Planets/" + char.ToUpper(special[0]) + special.Substring(1)));
        }
        else if (folder == "Prefabs/Characters/" && !name.EndsWith("_FX"))
        {
            // A character stands on the planet of its colour.
            Child(prefab, "body", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sprite = Sprite(name);
            var character = prefab.AddComponent<CharacterModelObject>();
            Settings<CharacterSettings>.Instance.EachCharacterEntity(model =>
            {
                if (Settings<CharacterSettings>.Instance.ModelPrefabFilename(model.Id) != name) return;
                if (!planets.TryGetValue(model.Color, out var planet)) planets[model.Color] = planet = Sprite(model.Color.ToString());
                Set(character, "modelObjectTag", model.Id);
                Set(character, "planetSprite", planet);
            });
        }
        else if (folder == "Prefabs/Monsters/" || folder == "Prefabs/Enemies/")
        {
            // Each enemy's prefab is tagged with its enemy's id. A monster dresses its body in its
            // own picture; a boss shows three wounds in turn on its body.
            var body = Child(prefab, "body", typeof(SpriteRenderer));
            body.GetComponent<SpriteRenderer>().sprite = Sprite(name);
            EnemyModelObject enemy;
            if (folder == "Prefabs/Enemies/")
            {
                enemy = prefab.AddComponent<BossModelObject>();
                Set(enemy, "woundTarget", body.GetComponent<SpriteRenderer>());
                Set(enemy, "woundSprites", Enumerable.Range(1, 3).Select(wound => Sprite(name + "Wound" + wound)).ToArray());
            }
            else
            {
                enemy = prefab.AddComponent<MonsterModelObject>();
                SetItems(enemy, "spriteGroups", Values(("renderer", body.GetComponent<SpriteRenderer>()), ("sprite", body.GetComponent<SpriteRenderer>().sprite)));
            }
            Settings<EnemySettings>.Instance.EachEnemyEntity(model =>
            {
                if (Settings<EnemySettings>.Instance.ModelPrefabFilename(model.Id) == name) Set(enemy, "modelObjectTag", model.Id);
            });
        }
        switch (path)
        {
            case "Prefabs/UI/UI_Lightening":
                // The bolt label starts at 0; BoltViewRenderer's boltText is this child.
                Child(prefab, "boltText", typeof(Text)).GetComponent<Text>().text = "0";
                break;
            case "Prefabs/UI/UI_Score":
                // The results' levels by score, each with its ranking group and portraits, and the
                // menu's button prefab.
                var results = prefab.AddComponent<ScoreMenuRenderer>();
                SetItems(results, "scoreLevelEntities", new[] { ("Rookie", 0UL, 500UL), ("Pilot", 500UL, 2000UL), ("Hero", 2000UL, ulong.MaxValue) }
                    .Select(level => Values(("title", "scoreLevel" + level.Item1), ("minimum", level.Item2), ("maximum", level.Item3), ("ranking", Child(prefab, "ranking" + level.Item1)),
                        ("portrait", Child(prefab, "portrait" + level.Item1, typeof(Image)).GetComponent<Image>()), ("defaultPortrait", Child(prefab, "defaultPortrait" + level.Item1, typeof(Image)).GetComponent<Image>()))).ToArray());
                Set(results, "menuButtonPrefab", Resources.Load<ScoreMenuButton>("Prefabs/UI/UI_MenuButton"));
                // The photo taken on the results is kept in the data folder under this name.
                Set(results, "avatarImageFilename", "avatar.png");
                break;
            case "Prefabs/UI/UI_MenuButton":
                // A button for each kind of menu entry; the entry shows the one of its kind.
                SetItems(prefab.AddComponent<ScoreMenuButton>(), "buttons", Enum.GetValues(typeof(ScoreMenuRenderer.MenuButton)).Cast<ScoreMenuRenderer.MenuButton>().Select(type =>
                {
                    var button = Child(prefab, type.ToString(), typeof(Button), typeof(Animator), typeof(Image));
                    return Values(("type", type), ("button", button.GetComponent<Button>()), ("icon", button.GetComponent<Image>()));
                }).ToArray());
                break;
            case "Prefabs/UI/UI_Shop":
                // A button for each thing the shop sells, with its amount, price and bonus labels.
                SetItems(prefab.AddComponent<ShopViewRenderer>(), "buttons", Enum.GetValues(typeof(ShopViewRenderer.ShopButtonType)).Cast<ShopViewRenderer.ShopButtonType>().Select(type =>
                {
                    var button = Child(prefab, type.ToString(), typeof(Button));
                    return Values(("type", type), ("buyButton", button.GetComponent<Button>()), ("amountText", Child(button, "amountText", typeof(Text)).GetComponent<Text>()),
                        ("buttonText", Child(button, "buttonText", typeof(Text)).GetComponent<Text>()), ("bonusText", Child(button, "bonusText", typeof(Text)).GetComponent<Text>()));
                }).ToArray());
                break;
            case "Prefabs/UI/UI_Window":
                // The modal windows share one window; the language and skill windows add a panel
                // of their own, hidden until they open it. The language panel has an option for
                // each language, named in it; the skill panel a place and a level label for each
                // team member.
                var languagePanel = Child(prefab, "languagePanel");
                var skillPanel = Child(prefab, "skillPanel");
                var language = prefab.AddComponent<LanguageWindowRenderer>();
                SetItems(language, "languageOptionButtons", new[] { (Locale.enUS, "English"), (Locale.zhTW, "繁體中文") }.Select(option =>
                {
                    var button = Child(languagePanel, option.Item1.ToString(), typeof(Button), typeof(Image));
                    Child(button, "text", typeof(Text)).GetComponent<Text>().text = option.Item2;
                    return Values(("language", option.Item1), ("button", button.GetComponent<Button>()), ("background", button.GetComponent<Image>()), ("text", button.GetComponentInChildren<Text>()));
                }).ToArray());
                var skill = prefab.AddComponent<SkillWindowRenderer>();
                Set(language, "optionOnColor", Color.white);
                Set(language, "optionOffColor", Dimmed);
                Set(skill, "characterUseableColor", Color.white);
                Set(skill, "characterUnusableColor", Dimmed);
                Set(skill, "skillText", Child(skillPanel, "skillText", typeof(Text)).GetComponent<Text>());
                Set(skill, "characterContainer", Enumerable.Range(1, 4).Select(place => Child(skillPanel, "character" + place)).ToArray());
                Set(skill, "skillLevelTexts", Enumerable.Range(1, 4).Select(place => Child(skillPanel, "skillLevel" + place, typeof(Text)).GetComponent<Text>()).ToArray());
                foreach (var (window, panel) in new (ModalWindowRenderer, GameObject)[] { (language, languagePanel), (skill, skillPanel) })
                {
                    Set(window, "modalWindowObject", panel);
                    Set(window, "modalWindowObjects", new[] { languagePanel, skillPanel });
                    panel.SetActive(false);
                }
                break;
            case "Prefabs/UI/UI_Character":
                // The character views share one prefab: the scene behind with a backdrop for each
                // colour, the stats with a star for each level, and the scroll view whose content
                // holds a grid for each character.
                var team = prefab.AddComponent<TeamViewRenderer>();
                var gacha = prefab.AddComponent<GachaViewRenderer>();
                var views = new Component[] { team, gacha, prefab.AddComponent<CharacterUnlockRenderer>() };
                var scroll = Child(prefab, "fixableSnapScrollview", typeof(ScrollRect), typeof(FixableSnapScrollview));
                var content = Child(scroll, "characterGridContainer", typeof(GridLayoutGroup));
                scroll.GetComponent<ScrollRect>().content = content.GetComponent<RectTransform>();
                Set(scroll.GetComponent<FixableSnapScrollview>(), "grid", content.GetComponent<GridLayoutGroup>());
                Set(scroll.GetComponent<FixableSnapScrollview>(), "rect", content.GetComponent<RectTransform>());
                // Each view hides the buttons of the others.
                var buttons = new[] { "confirmButton", "closeButton", "closeMask", "useButton", "buyButton", "helpButton", "shareButton", "skillButton" }.ToDictionary(button => button, button => Child(prefab, button, typeof(Button)));
                var confirmText = Child(buttons["confirmButton"], "confirmText", typeof(Text)).GetComponent<Text>();
                Set(team, "confirmText", confirmText);
                Set(gacha, "confirmText", confirmText);
                Set(gacha, "useText", Child(buttons["useButton"], "useText", typeof(Text)).GetComponent<Text>());
                Set(team, "priceText", Child(buttons["buyButton"], "priceText", typeof(Text)).GetComponent<Text>());
                Set(team, "hiddenGameObjects", new[] { buttons["closeMask"], buttons["useButton"] });
                Set(gacha, "hiddenGameObjects", new[] { "buyButton", "helpButton", "shareButton", "skillButton" }.Select(button => buttons[button]).ToArray());
                Set(views[2], "hiddenGameObjects", buttons.Values.Skip(1).ToArray());
                // Every character at its own size; one the player can't use yet dimmed.
                foreach (var (field, value) in new (string, object)[] { ("initialScale", Vector3.one), ("hotspotScale", Vector3.one), ("initialColor", Dimmed), ("hotspotColor", Color.white) })
                    Set(team, field, value);
                Set(gacha, "characterScale", Vector3.one);
                Set(gacha, "characterColor", Color.white);
                foreach (var view in views)
                {
                    Set(view, "characterSceneView", prefab.GetComponent<CharacterSceneView>());
                    Set(view, "characterStatsView", prefab.GetComponent<CharacterStatsView>());
                    if (!(view is CharacterUnlockRenderer)) Set(view, "characterGridContainer", content);
                }
                SetItems(prefab.GetComponent<CharacterSceneView>(), "viewColorMappings",
                    Enum.GetValues(typeof(UnitColor)).Cast<UnitColor>().Select(color => Values(("color", color), ("obj", Child(prefab, color + "View")))).ToArray());
                Set(prefab.GetComponent<CharacterStatsView>(), "levelObjects", Enumerable.Range(1, 5).Select(level => Child(prefab, "level" + level)).ToArray());
                break;
            case "Prefabs/UI/UI_Home":
                // The home screen and the pause menu share one prefab, each hiding what is only the
                // other's. The home screen marks a team colour with a new character.
                var home = prefab.AddComponent<MainSceneRenderer>();
                SetItems(home, "newDotMappings", Enum.GetValues(typeof(UnitColor)).Cast<UnitColor>().Select(color => Values(("color", color), ("obj", Child(prefab, color + "NewDot")))).ToArray());
                Set(home, "hiddenGameObjects", new[] { "abandonButton", "abandonText", "closeButton", "maskButton", "restartButton", "restartText" }.Select(name => Child(prefab, name)).ToArray());
                Set(prefab.AddComponent<PauseSceneRenderer>(), "hiddenGameObjects", new[] { "gachaButton", "gachaText", "gachaTimesObject", "gachaTimesText", "giftButton", "giftText",
                    "giftEffectText", "playButton", "rankingButton", "rankingText", "rankingEffectText", "settingEffectText" }.Select(name => Child(prefab, name)).ToArray());
                break;
            case "Prefabs/UI/UI_Tutorial":
                // A page for each place the tutorial is opened.
                SetItems(prefab.AddComponent<TutorialWindowRenderer>(), "positionMappings",
                    Enum.GetValues(typeof(TutorialWindowRenderer.Position)).Cast<TutorialWindowRenderer.Position>().Select(position => Values(("position", position), ("page", Child(prefab, position + "Page")))).ToArray());
                break;
            case "Prefabs/UI/UI_Ranking":
                Set(prefab.AddComponent<RankingSceneRenderer>(), "rankingEntityRenderer", Resources.Load<RankingEntityRenderer>("Prefabs/UI/UI_RankingEntity"));
                break;
            case "Prefabs/UI/UI_RankingEntity":
                // The crowns of the first three places; a score not placed yet shows a dash.
                var entity = prefab.AddComponent<RankingEntityRenderer>();
                Set(entity, "placeCrownSprites", new[] { Sprite("GoldCrown"), Sprite("SilverCrown"), Sprite("BronzeCrown") });
                Set(entity, "defaultPlaceText", "-");
                break;
            case "Prefabs/UI/UI_Debugger":
                // The drawer's bolt buttons and its choice of levels.
                var debugger = prefab.AddComponent<GameDebuggerRenderer>();
                SetItems(debugger, "gainBoltsButtons", new uint[] { 10, 100, 1000 }.Select(bolts => Values(("bolts", bolts), ("button", Child(prefab, "gain" + bolts + "Button", typeof(Button)).GetComponent<Button>()))).ToArray());
                Child(prefab, "characterLevelDropdown", typeof(Dropdown)).GetComponent<Dropdown>().options = Enumerable.Range(0, 6).Select(level => new Dropdown.OptionData(level.ToString())).ToList();
                break;
            case "Prefabs/Planets/Planet":
                // A board planet: its picture first. Its input clip beats once a second, the
                // window for a tap open around the beat, greatest at its middle.
                var picture = Child(prefab, "PuzzlePlanet", typeof(SpriteRenderer));
                prefab.AddComponent<Animator>().runtimeAnimatorController = Controller((BlockState.Input.ToString(), Clip(true,
                    (0.85f, "OnPlanetEnabled", 0), (0.95f, "OnTempo", (int)TEMPO.Great), (0.05f, "OnTempo", (int)TEMPO.Good), (0.15f, "OnPlanetDisabled", 0))));
                Set(prefab.AddComponent<PlanetRenderer>(), "planet", picture.GetComponent<SpriteRenderer>());
                break;
            case "Prefabs/Planets/Square":
            case "Prefabs/Planets/Cross":
            case "Prefabs/Planets/SameColor":
            case "Prefabs/Planets/Barrier":
                prefab.AddComponent<Animator>();
                prefab.AddComponent<SpriteRenderer>().sprite = Sprite(name);
                break;
            case "Prefabs/Effects/Combo":
                Child(prefab, "Text_Number", typeof(Text));
                Child(prefab, "Text_Combo", typeof(Text));
                break;
            case "Prefabs/Effects/DefeatBonus":
                Child(prefab, "Lightening_Group", typeof(RandomComponentActive));
                break;
        }
    }

    /// <summary>The colour of what is off or can't be used yet: opaque grey.</summary>
    private static readonly Color Dimmed = new Color(0.5f, 0.5f, 0.5f, 1f);

    /// <summary>A blank picture, named.</summary>
    private static Sprite Sprite(string name)
    {
        var sprite = UnityEngine.Sprite.Create(null, default(Rect), default(Vector2));
        sprite.name = name;
        return sprite;
    }
}
