// The start: does what Unity does for the game's one scene and no more. It creates the scene's
// root objects, lets the engine stand-in fill their references, and runs frames, reading
// commands on stdin (click, tap, drag, set, key escape, touch, wait, pause, resume, show, quit).
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The host program.</summary>
public static class Program
{
    /// <summary>The scene's root objects, each with its components.</summary>
    public static readonly (string, Type[])[] SceneRoots =
    {
        ("SceneController", new[] { typeof(SceneController) }),
        ("GameController", new[] { typeof(GameController) }),
        ("StoreController", new[] { typeof(StoreController) }),
        ("RankingController", new[] { typeof(RankingController) }),
        ("AudioController", new[] { typeof(AudioController), typeof(AudioSource), typeof(AudioSource) }),
        ("Camera", new[] { typeof(Camera), typeof(Recorder) }),
        ("BattleController", new[] { typeof(BattleController), typeof(EffectController) }),
        ("EnemyController", new[] { typeof(EnemyController), typeof(EnemyView), typeof(Animator) }),
        ("PuzzleController", new[] { typeof(PuzzleController) }),
        ("PuzzleRenderer", new[] { typeof(PuzzleRenderer) }),
        ("BlockController", new[] { typeof(BlockController) }),
        ("BattleLogic", new[] { typeof(BattleLogic) }),
        ("UnitController", new[] { typeof(UnitController) }),
        ("UnitRenderer", new[] { typeof(UnitRenderer) }),
        ("TipsRenderer", new[] { typeof(TipsRenderer) }),
    };

    /// <summary>Starts the scene (or the named components) and runs commands.</summary>
    public static int Main(string[] args)
    {
        // With arguments, one root is made, named by the first argument, and every argument, the
        // first included, is resolved by FindType into a component on it. For example,
        // "PuzzleController BlockController" gives one root named PuzzleController carrying both
        // types. Without arguments the full SceneRoots list loads.
        if (args.Length > 0) LoadScene((args[0], args.Select(FindType).ToArray()));
        else LoadScene();
        // A reader thread fills this queue so the frame loop waits at most one frame for input
        // instead of blocking on Console.ReadLine.
        var commands = new BlockingCollection<string>();
        // The thread is a background thread, so it does not hold the process open after Main
        // returns. When stdin closes, ReadLine yields null and the thread ends, but frames keep
        // running.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
        }) { IsBackground = true }.Start();
        while (true)
        {
            // TryTake waits up to one frame's length in milliseconds. With no command, the frame
            // still steps, so the game advances in time while idle.
            if (commands.TryTake(out var command, (int)(Engine.FrameSeconds * 1000)))
            {
                // A throwing command is logged and the loop goes on. Only quit, where Run returns
                // false, ends the program, with exit code 0.
                try { if (!Run(command.Trim())) return 0; }
                catch (Exception e) { Debug.LogException(e); }
            }
            // Each pass steps one frame, so queued commands are handled one per frame, in order.
            Engine.Step();
        }
    }

    /// <summary>Creates the scene's root objects, as Unity loads the game's scene.</summary>
    public static GameObject[] LoadScene() { return LoadScene(SceneRoots); }

    /// <summary>Creates the given root objects with what the scene file gives them; assets get what their files hold.</summary>
    public static GameObject[] LoadScene(params (string, Type[])[] roots)
    {
        // Resources.Made is set before the scene loads because SceneData.Apply itself calls
        // Resources.Load for effect prefabs, and each asset must get its data when first made.
        Resources.Made = PrefabData.Apply;
        return Engine.LoadScene(roots, SceneData.Apply);
    }

    /// <summary>
    /// Searches the game's assembly and the engine's for a Component type with this short name.
    /// First throws when none matches, and the first match wins if names repeat.
    /// </summary>
    private static Type FindType(string name)
    {
        return new[] { typeof(SceneController).Assembly, typeof(GameObject).Assembly }
            .SelectMany(a => a.GetTypes()).First(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
    }

    /// <summary>Runs one command; false on quit.</summary>
    private static bool Run(string command)
    {
        // Splits only at the first space, so the argument keeps inner spaces, as a text for set
        // does.
        var parts = command.Split(' ', 2);
        var arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "": break;
            case "quit": return false;
            case "click":
                // Several objects may match the path; the first with an enabled, interactable
                // Button is clicked by invoking onClick directly.
                var button = Engine.FindAllByPath(arg).Select(g => g.GetComponent<Button>()).FirstOrDefault(b => b != null && b.enabled && b.interactable);
                if (button == null) Console.WriteLine("error: no active, interactable button " + arg);
                else button.onClick.Invoke();
                break;
            case "tap":
                var target = Engine.FindByPath(arg);
                if (target == null) Console.WriteLine("error: no active object " + arg);
                else Engine.Tap(target);
                break;
            case "key":
                if (arg == "escape") Input.PressEscape();
                else Console.WriteLine("error: unknown key " + arg);
                break;
            case "touch": Input.Touch(); break;
            case "wait":
                // Parsing uses the invariant culture so "0.5" reads the same everywhere. Seconds
                // round up to whole frames, so any positive wait runs at least one frame.
                if (float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var seconds))
                    Engine.Step((int)Math.Ceiling(seconds / Engine.FrameSeconds));
                else Console.WriteLine("error: wait takes seconds");
                break;
            case "set":
                var setting = arg.Split(' ', 2);
                var field = Engine.FindByPath(setting[0]);
                var value = setting.Length > 1 ? setting[1] : "";
                // The Dropdown wins only with an in-range index, for example "0" to "2" for three
                // options. Otherwise an InputField on the same object takes the text, and failing
                // that the error prints.
                if (field?.GetComponents<Dropdown>().FirstOrDefault() is Dropdown dropdown && int.TryParse(value, out var index) && index >= 0 && index < dropdown.options.Count) dropdown.value = index;
                else if (field?.GetComponents<InputField>().FirstOrDefault() is InputField input) input.text = value;
                else Console.WriteLine("error: no drop-down with that option or text field " + arg);
                break;
            case "drag":
                var swipe = arg.Split(' ', 2);
                // The expected form is "drag path pixels", and the first ScrollRect on the found
                // object is used.
                var scroll = Engine.FindByPath(swipe[0])?.GetComponents<ScrollRect>().FirstOrDefault();
                if (scroll == null || swipe.Length < 2 || !float.TryParse(swipe[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var pixels))
                    Console.WriteLine("error: drag takes a scroll view and pixels " + arg);
                else
                {
                    // The begin and end drag handlers on the scroll view's object run around the
                    // drag, so a component that reacts to the end of a drag sees a whole gesture.
                    foreach (var begin in scroll.gameObject.GetComponents<UnityEngine.EventSystems.IBeginDragHandler>()) begin.OnBeginDrag(new UnityEngine.EventSystems.PointerEventData());
                    scroll.Drag(pixels);
                    foreach (var end in scroll.gameObject.GetComponents<UnityEngine.EventSystems.IEndDragHandler>()) end.OnEndDrag(new UnityEngine.EventSystems.PointerEventData());
                }
                break;
            // Both pause and resume are passed to Engine.ApplicationPause, with true for pause and
            // false for resume.
            case "pause": Engine.ApplicationPause(true); break;
            case "resume": Engine.ApplicationPause(false); break;
            case "show":
                // Show prints what can be read or used, prefixed with the command that acts on it:
                // a "button" path is used with click, "set" lines with set, and "tap" lines with
                // tap.
                foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled))
                    Console.WriteLine(Engine.PathOf(text.gameObject) + ": " + text.text);
                foreach (var shown in UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.enabled && b.interactable))
                    Console.WriteLine("button " + Engine.PathOf(shown.gameObject));
                foreach (var list in UnityEngine.Object.FindObjectsOfType<Dropdown>().Where(d => d.enabled && d.interactable))
                    Console.WriteLine("set " + Engine.PathOf(list.gameObject) + ": " + list.value + " of " + string.Join(", ", list.options.Select((o, i) => i + " " + o.text)));
                foreach (var text in UnityEngine.Object.FindObjectsOfType<InputField>().Where(i => i.enabled && i.interactable))
                    Console.WriteLine("set " + Engine.PathOf(text.gameObject) + ": " + text.text);
                foreach (var image in UnityEngine.Object.FindObjectsOfType<Image>().Where(i => i.enabled && i.sprite != null))
                    Console.WriteLine("image " + Engine.PathOf(image.gameObject) + ": " + image.sprite.name + (image.sprite.texture != null ? " " + image.sprite.texture.width + "x" + image.sprite.texture.height : ""));
                foreach (var tap in UnityEngine.Object.FindObjectsOfType<ClickEvent>().Where(c => c.enabled && c.interactable))
                {
                    // A tap target is labelled by the first enabled sprite among it and its
                    // children, such as a planet's picture.
                    var picture = tap.GetComponentsInChildren<SpriteRenderer>().FirstOrDefault(r => r.enabled && r.sprite != null);
                    Console.WriteLine("tap " + Engine.PathOf(tap.gameObject) + (picture != null ? ": " + picture.sprite.name : ""));
                }
                break;
            // An unknown command prints an error and the loop keeps running.
            default: Console.WriteLine("error: unknown command " + command); break;
        }
        return true;
    }
}
