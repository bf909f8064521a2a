// What the game's prefab and data asset files hold that a job reads (Unity's prefab files are not
// written): given once to each path as Resources.Load first makes it (Resources.Made).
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
            // Each enemy's prefab is tagged with its enemy's id.
            EnemyModelObject enemy = folder == "Prefabs/Enemies/" ? prefab.AddComponent<BossModelObject>() : (EnemyModelObject)prefab.AddComponent<MonsterModelObject>();
            Settings<EnemySettings>.Instance.EachEnemyEntity(model =>
            {
                if (Settings<EnemySettings>.Instance.ModelPrefabFilename(model.Id) == name) Set(enemy, "modelObjectTag", model.Id);
            });
        }
        switch (path)
        {
            case "Prefabs/UI/UI_Lightening":
                var bolts = Child(prefab, "boltText", typeof(Text));
                bolts.GetComponent<Text>().text = "0";
                Set(prefab.AddComponent<BoltViewRenderer>(), "boltText", bolts.GetComponent<Text>());
                break;
            case "Prefabs/UI/UI_Score":
                // The results' levels by score, each with its ranking group and portraits.
                SetItems(prefab.AddComponent<ScoreMenuRenderer>(), "scoreLevelEntities", new[] { ("Rookie", 0UL, 500UL), ("Pilot", 500UL, 2000UL), ("Hero", 2000UL, ulong.MaxValue) }
                    .Select(level => Values(("title", "scoreLevel" + level.Item1), ("minimum", level.Item2), ("maximum", level.Item3), ("ranking", Child(prefab, "ranking" + level.Item1)),
                        ("portrait", Child(prefab, "portrait" + level.Item1, typeof(Image)).GetComponent<Image>()), ("defaultPortrait", Child(prefab, "defaultPortrait" + level.Item1, typeof(Image)).GetComponent<Image>()))).ToArray());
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

    /// <summary>A blank picture, named.</summary>
    private static Sprite Sprite(string name)
    {
        var sprite = UnityEngine.Sprite.Create(null, default(Rect), default(Vector2));
        sprite.name = name;
        return sprite;
    }
}
