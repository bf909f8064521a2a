using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh scene, fresh managers and an empty data folder. The managers and
/// the engine stand-in's scene are process-wide, so tests run one at a time.
/// </summary>
public abstract class GameTest
{
    /// <summary>The data folder (GAME_DATA), emptied before each test.</summary>
    protected static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA", DataFolder);
        if (Directory.Exists(DataFolder)) Directory.Delete(DataFolder, true);
        Directory.CreateDirectory(DataFolder);
        Engine.NewScene();
        Manager.ResetAllManagers();
    }

    /// <summary>Creates root objects as the scene would, each with its components.</summary>
    protected static GameObject[] LoadScene(params (string, Type[])[] roots)
    {
        return Engine.LoadScene(roots);
    }

    /// <summary>
    /// Makes the scene's root objects as the host does, sets what the scene and prefab files hold
    /// (assets), and runs it to the home screen; gives the roots.
    /// </summary>
    protected static GameObject[] Boot(Action assets = null)
    {
        var roots = Program.LoadScene();
        assets?.Invoke();
        Engine.Wait(3f);
        return roots;
    }

    /// <summary>
    /// Leaves the save of a player who has played a game and done the gacha and gift tutorials
    /// (with the progress made), then boots the scene on it as <see cref="Boot"/> does.
    /// </summary>
    protected static DataManager BootWithSave(Action<DataManager> progress = null, Action assets = null)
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
        Boot(assets);
        return data;
    }

    /// <summary>The button at the path, which must be on screen.</summary>
    protected static Button ButtonAt(string path)
    {
        var found = Engine.FindByPath(path);
        Assert.True(found != null, path + " is not on screen");
        return found.GetComponent<Button>();
    }

    /// <summary>Clicks a shown, interactable button, then runs two frames.</summary>
    protected static void Click(Button button)
    {
        Assert.True(button.gameObject.activeInHierarchy && button.interactable, button.name + " cannot be clicked");
        button.onClick.Invoke();
        Engine.Step(2);
    }

    // ---- Prefab and scene data, set as their files would hold it ----

    /// <summary>A new object under the parent, with the components.</summary>
    protected static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        var child = new GameObject(name, components);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    /// <summary>A new object standing in for a prefab file: under an inactive holder, so it gets no messages.</summary>
    protected static GameObject Prefab(string name, params Type[] components)
    {
        var holder = new GameObject("Prefabs");
        holder.SetActive(false);
        return Child(holder, name, components);
    }

    /// <summary>The field of the type or of a base type, public or not, instance or static.</summary>
    protected static FieldInfo Field(Type type, string name)
    {
        for (; type != null; type = type.BaseType)
        {
            var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (field != null) return field;
        }
        throw new MissingFieldException(name);
    }

    /// <summary>The value of the target's (private) field.</summary>
    protected static object Get(object target, string field) { return Field(target.GetType(), field).GetValue(target); }

    /// <summary>Sets the target's (private) field.</summary>
    protected static void Set(object target, string field, object value) { Field(target.GetType(), field).SetValue(target, value); }

    /// <summary>Sets an array or list field to items of its element type, each made from its field values.</summary>
    protected static void SetItems(object target, string field, params (string, object)[][] items)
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
