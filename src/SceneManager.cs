using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Scene state and transition manager
/// </summary>
public class SceneManager : Manager<SceneManager>
{
    /// <summary>
    /// "EnterSceneHandler" defined to specify transition handler to scene
    /// </summary>
    public delegate void EnterSceneHandler(bool entering);

    /// <summary>
    /// "LeaveSceneHandler" defined to specify transition handler from scene
    /// </summary>
    public delegate void LeaveSceneHandler(bool leaving);

    /// <summary>
    /// Return current breakdown of the scene
    /// </summary>
    public Scene Current
    {
        // Throws if the stack is empty. After Reset it always holds Splash.
        get
        {
            return scenes.Peek();
        }
    }

    /// <summary>
    /// Return all scenes that breakdown in detail
    /// </summary>
    public IList<Scene> Scenes
    {
        get
        {
            // Returns a copy, top of the stack first.
            return scenes.ToList();
        }
    }

    /// <summary>
    /// Flag state is in transition
    /// </summary>
    public bool IsTransiting
    {
        get
        {
            return transiting != 0;
        }
    }

    /// <summary>
    /// Counter for active transitions
    /// </summary>
    protected uint transiting;

    /// <summary>
    /// Store the current scene and its previous history
    /// </summary>
    protected Stack<Scene> scenes;

    /// <summary>
    /// Store all enter scene event handler
    /// </summary>
    protected Dictionary<Scene, List<EnterSceneHandler>> enters;

    /// <summary>
    /// Store all leave scene event handler
    /// </summary>
    protected Dictionary<Scene, List<LeaveSceneHandler>> leaves;

    /// <summary>
    /// Change to new scene directly, previous scene pushed on stack
    /// </summary>
    public void Enter(Scene nextScene)
    {
        // The stack is pushed before handlers run, so Current already reports the new scene inside
        // them.
        var prevScene = scenes.Peek();

        scenes.Push(nextScene);
        Change(prevScene, nextScene, false, true);
    }

    /// <summary>
    /// Change to new scene directly, current scene popped from stack
    /// </summary>
    public void Leave()
    {
        // Leaving the last remaining scene makes the Peek throw after Pop has already emptied the
        // stack.
        var prevScene = scenes.Pop();
        var nextScene = scenes.Peek();

        Change(prevScene, nextScene, true, false);
    }

    /// <summary>
    /// Change to new scene directly, current scene replaced
    /// </summary>
    public void Goto(Scene nextScene)
    {
        var prevScene = scenes.Pop();

        scenes.Push(nextScene);
        Change(prevScene, nextScene, true, true);
    }

    /// <summary>
    /// Add enter scene event handler
    /// </summary>
    public void OnEnter(Scene scene, EnterSceneHandler handler)
    {
        // Create the transition queue if it is not exist
        if (!enters.ContainsKey(scene))
        {
            enters.Add(scene, new List<EnterSceneHandler>());
        }

        enters[scene].Add(handler);
    }

    /// <summary>
    /// Add enter scene event handler after transition
    /// </summary>
    public void OnEnterAfterTransition(MonoBehaviour instance, Scene scene, EnterSceneHandler handler)
    {
        OnEnter(scene, (bool entering) =>
        {
            instance.StartCoroutine(Coroutine.Chain(instance,
                Coroutine.Skip(1),
                Coroutine.Until(() => IsTransiting, false),
                Coroutine.Do(() => handler(entering))
            ));
        });
    }

    /// <summary>
    /// Add leave scene event handler
    /// </summary>
    public void OnLeave(Scene scene, LeaveSceneHandler handler)
    {
        // Create the transition queue if it is not exist
        if (!leaves.ContainsKey(scene))
        {
            leaves.Add(scene, new List<LeaveSceneHandler>());
        }

        leaves[scene].Add(handler);
    }

    /// <summary>
    /// Add leave scene event handler with transition
    /// </summary>
    public void OnLeaveWithTransition(MonoBehaviour instance, Scene scene, LeaveSceneHandler handler)
    {
        OnLeave(scene, (bool leaving) => 
        {
            instance.StartCoroutine(Coroutine.Chain(instance,
                // Begin transition.
                Coroutine.Do(() => { BeginTransition(); }),
                // Handle about leave.
                Coroutine.Do(() => handler(leaving)),
                // End transition.
                Coroutine.Do(() => { EndTransition(); })));
        });
    }

    /// <summary>
    /// Increase transition counter and flag's state active
    /// </summary>
    /// <remarks>
    /// Recursive will cause counting flag up
    /// </remarks>
    public void BeginTransition()
    {
        transiting++;
    }

    /// <summary>
    /// Decrease transition counter and flag's state inactive when counter equal 0
    /// </summary>
    /// <remarks>
    /// Recursive will cause counting flag down
    /// </remarks>
    public void EndTransition()
    {
        transiting--;
    }

    /// <summary>
    /// Reset initialize all scenes are empty and active splash scene
    /// </summary>
    public override void Reset()
    {
        transiting = 0;
        scenes = new Stack<Scene>();
        enters = new Dictionary<Scene, List<EnterSceneHandler>>();
        leaves = new Dictionary<Scene, List<LeaveSceneHandler>>();

        scenes.Push(Scene.Splash);
    }

    /// <summary>
    /// Scene change stream
    /// </summary>
    protected void Change(Scene prevScene, Scene nextScene, bool leaving, bool entering)
    {
        // Handling about previous scene's leave event
        if (leaves.ContainsKey(prevScene))
        {
            var handlers = leaves[prevScene];

            foreach (var handler in handlers)
            {
                handler(leaving);
            }
        }

        // Handling about next scene's enter event
        if (enters.ContainsKey(nextScene))
        {
            var handlers = enters[nextScene];

            foreach (var handler in handlers)
            {
                handler(entering);
            }
        }
    }
}
