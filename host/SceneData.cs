// What the game's one scene file holds that a job reads (Unity's scene file is not written): the
// values and children that the scene gives its root objects, set as the scene is loaded, and the
// helpers that the scene and prefab data are written with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>The scene's values on its root objects.</summary>
public static class SceneData
{
    /// <summary>Gives each root object that the scene holds its values and children.</summary>
    public static void Apply(GameObject[] roots)
    {
        foreach (var root in roots)
        {
            switch (root.name)
            {
                case "AudioController":
                    // The scene gives AudioController the two sources on its own object.
                    var sources = root.GetComponents<AudioSource>();
                    Set(root.GetComponent<AudioController>(), "audioMusicSource", sources[0]);
                    Set(root.GetComponent<AudioController>(), "audioEffectSource", sources[1]);
                    break;
                case "SceneController":
                    // The results and team screens share what the camera records of this area.
                    foreach (var screen in new[] { "scoreSceneParameters", "teamSceneParameters" })
                    {
                        var parameters = Get(root.GetComponent<SceneController>(), screen);
                        Set(parameters, "shareCapturedArea", new Rect(0, 0, 90, 160));
                        Set(root.GetComponent<SceneController>(), screen, parameters);
                    }
                    break;
                case "RankingController":
                    // The ranking asks for a hundred scores and portraits of 128 pixels, and checks
                    // the network every ten seconds that a request goes unanswered.
                    Set(root.GetComponent<RankingController>(), "facebookFetchSize", 100);
                    Set(root.GetComponent<RankingController>(), "facebookImageSize", 128);
                    Set(root.GetComponent<RankingController>(), "facebookRequestTimeout", 10f);
                    break;
                case "StoreController":
                    // The bolts and the packs of them that the shop sells.
                    Set(root.GetComponent<StoreController>(), "currencyItemName", "Bolts");
                    Set(root.GetComponent<StoreController>(), "currencyItemId", "bolts");
                    SetItems(root.GetComponent<StoreController>(), "packs", new[] { 30, 80, 170, 360, 750 }.Select((amount, index) => Values(
                        ("shopButtonType", ShopViewRenderer.ShopButtonType.Pack01 + index), ("androidProductId", "bolts_" + amount), ("name", amount + " Bolts"),
                        ("description", "A pack of " + amount + " bolts"), ("amount", amount))).ToArray());
                    break;
                case "Camera":
                    // The camera records ten frames a second into a buffer of two seconds.
                    var recorder = root.GetComponent<Recorder>();
                    foreach (var (field, value) in new (string, object)[] { ("frameRate", 10), ("repeat", 0), ("quality", 50), ("bufferWidth", 90), ("bufferHeight", 160), ("bufferSize", 2f) })
                        Set(recorder, field, value);
                    break;
                case "TestCharacterUpgradings":
                    // The upgrade rig's cases, true to the characters' tables: a default member, a
                    // drawn one part of the way to its next level, one unlocked by green planets and
                    // one still for sale.
                    SetItems(root.GetComponent<TestCharacterUpgradings>(), "testCases",
                        Values(("testCharacterId", 1u), ("setUnlockedNumber", 1UL), ("assertCharacterLevel", 1), ("assertCharacterProgress", 0u), ("assertCharacterRequirement", 2u),
                            ("assertDefaultMember", true), ("assertDefaultUnlocked", true), ("assertCharacterUseable", true)),
                        Values(("testCharacterId", 5u), ("setUnlockedNumber", 4UL), ("assertCharacterLevel", 2), ("assertCharacterProgress", 1u), ("assertCharacterRequirement", 3u),
                            ("assertCharacterUseable", true)),
                        Values(("testCharacterId", 7u), ("setUnlockedNumber", 30UL), ("assertCharacterLevel", 1), ("assertCharacterProgress", 30u), ("assertCharacterRequirement", 100u),
                            ("assertCharacterUseable", true)),
                        Values(("testCharacterId", 6u), ("assertCharacterRequirement", 1u), ("assertCharacterPurchasable", true)));
                    break;
                case "TestAnimationController":
                    // The viewer's stage: a character and an enemy that change state on a tap, and
                    // a button to show the next of each.
                    foreach (var part in new[] { "characterContainer", "enemyContainer", "Button_NextCharacter", "Button_NextEnemy" })
                        Child(root, part, typeof(ClickEvent));
                    break;
                case "BattleController":
                    foreach (var slider in new[] { "unitHealthSlider", "unitHealthShadeSlider" })
                    {
                        var bar = Child(root, slider, typeof(Slider));
                        bar.GetComponent<Slider>().maxValue = 1000f;
                        Set(root.GetComponent<BattleController>(), slider, bar);
                    }
                    // An effect prefab for each battle effect, shown in the battle's effect layer.
                    var layer = Child(root, "Effects");
                    SetItems(root.GetComponent<EffectController>(), "effects", Enum.GetValues(typeof(BattleEffect)).Cast<BattleEffect>().Skip(1)
                        .Select(effect => Values(("Effect", effect), ("Parent", layer), ("Prefab", Resources.Load<GameObject>("Prefabs/Effects/" + effect)))).ToArray());
                    SetItems(root.GetComponent<EffectController>(), "poolInfos", Values(("Effect", BattleEffect.Combo)), Values(("Effect", BattleEffect.Miss)), Values(("Effect", BattleEffect.HitText)));
                    break;
                case "EnemyController":
                    // A damage font for each team member's place.
                    SetItems(root.GetComponent<EnemyController>(), "damageFonts", Enumerable.Range(0, 4).Select(i => Values(("index", i), ("font", Asset<Font>("Damage" + i)))).ToArray());
                    // The enemy's clips: it enters, and once in, it is shown.
                    root.GetComponent<Animator>().runtimeAnimatorController = Controller((EnemyState.Enter.ToString(), Clip(false, (1f, "OnEnemyShow", 0))));
                    break;
                case "BattleLogic":
                    Set(root.GetComponent<BattleLogic>(), "idleTempo", 8f);
                    Set(root.GetComponent<BattleLogic>(), "playTempo", 16f);
                    SetItems(root.GetComponent<BattleLogic>(), "musicSettings",
                        Values(("Level", 1f)), Values(("Level", 2f), ("Speed", 1.1f), ("Pitch", 1.05f)), Values(("Level", 3f), ("Speed", 1.2f), ("Pitch", 1.1f)));
                    SetItems(root.GetComponent<BattleLogic>(), "comboAttackSettings",
                        Values(("Combo", 5), ("Rate", 1.2f)), Values(("Combo", 10), ("Rate", 1.5f)), Values(("Combo", 20), ("Rate", 2f)));
                    break;
            }
        }
    }

    // ---- Helpers the scene and prefab data are written with ----

    /// <summary>A new object under the parent, with the components (of the scene or prefab being loaded).</summary>
    public static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        var child = new GameObject(name, components);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    /// <summary>A blank asset of the type, named.</summary>
    public static T Asset<T>(string name) where T : Object
    {
        var asset = (T)Activator.CreateInstance(typeof(T), true);
        asset.name = name;
        return asset;
    }

    /// <summary>A controller whose states play the clips.</summary>
    public static RuntimeAnimatorController Controller(params (string state, AnimationClip clip)[] states)
    {
        var controller = new RuntimeAnimatorController();
        foreach (var (state, clip) in states) controller.AddState(state, clip);
        return controller;
    }

    /// <summary>A clip (looping or not) with events: time, function and its int or enum argument.</summary>
    public static AnimationClip Clip(bool loop, params (float time, string function, int argument)[] events)
    {
        var clip = new AnimationClip { wrapMode = loop ? WrapMode.Loop : WrapMode.Once };
        foreach (var (time, function, argument) in events) clip.AddEvent(new AnimationEvent { time = time, functionName = function, intParameter = argument });
        return clip;
    }

    /// <summary>The field of the type or of a base type, public or not, instance or static.</summary>
    public static FieldInfo Field(Type type, string name)
    {
        for (; type != null; type = type.BaseType)
        {
            var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (field != null) return field;
        }
        throw new MissingFieldException(name);
    }

    /// <summary>The value of the target's (private) field.</summary>
    public static object Get(object target, string field) { return Field(target.GetType(), field).GetValue(target); }

    /// <summary>Sets the target's (private) field.</summary>
    public static void Set(object target, string field, object value) { Field(target.GetType(), field).SetValue(target, value); }

    /// <summary>Field values of one item.</summary>
    public static (string, object)[] Values(params (string, object)[] values) { return values; }

    /// <summary>Sets an array or list field to items of its element type, each made from its field values.</summary>
    public static void SetItems(object target, string field, params (string, object)[][] items)
    {
        var info = Field(target.GetType(), field);
        var type = info.FieldType.IsArray ? info.FieldType.GetElementType() : info.FieldType.GetGenericArguments()[0];
        var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
        foreach (var values in items)
        {
            var item = Activator.CreateInstance(type, true);
            foreach (var (name, value) in values) Set(item, name, value);
            list.Add(item);
        }
        if (!info.FieldType.IsArray)
            info.SetValue(target, list);
        else
        {
            var array = Array.CreateInstance(type, list.Count);
            list.CopyTo(array, 0);
            info.SetValue(target, array);
        }
    }
}
