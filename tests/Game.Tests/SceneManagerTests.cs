/*
 * Tests that SceneManager keeps a stack of scenes, listed top first with Splash at the bottom. The
 * tests also check that the stack runs the enter and leave handlers of both scenes on each change,
 * and that a handler registered for after a transition is held until EndTransition.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The scene stack that the home screen (J2) and pause (J9) rest on.</summary>
public class SceneManagerTests : GameTest
{
    [Fact]
    public void EnterLeaveAndGotoRunTheHandlersOfBothScenes()
    {
        var scenes = Manager<SceneManager>.Instance;
        var calls = new List<string>();
        scenes.OnEnter(Scene.Main, entering => calls.Add("enter Main " + entering));
        scenes.OnLeave(Scene.Main, leaving => calls.Add("leave Main " + leaving));
        scenes.OnEnter(Scene.Pause, entering => calls.Add("enter Pause " + entering));
        scenes.OnLeave(Scene.Pause, leaving => calls.Add("leave Pause " + leaving));
        scenes.OnEnter(Scene.Score, entering => calls.Add("enter Score " + entering));

        scenes.Enter(Scene.Main);
        scenes.Enter(Scene.Pause);
        Assert.Equal(new[] { Scene.Pause, Scene.Main, Scene.Splash }, scenes.Scenes);
        scenes.Leave();
        Assert.Equal(Scene.Main, scenes.Current);
        scenes.Goto(Scene.Score);

        Assert.Equal(new[] { Scene.Score, Scene.Splash }, scenes.Scenes);
        // The flag is true when a scene is pushed or removed and false when it is only covered or
        // uncovered: Pause covers Main (false), Leave uncovers it (false), and Goto replaces it
        // (true).
        Assert.Equal(new[] {
            "enter Main True",
            "leave Main False", "enter Pause True",
            "leave Pause True", "enter Main False",
            "leave Main True", "enter Score True",
        }, calls);
    }

    [Fact]
    public void HandlerAfterTransitionWaitsUntilTheTransitionEnds()
    {
        var scenes = Manager<SceneManager>.Instance;
        var host = new GameObject("host").AddComponent<Runner>();
        var entered = false;
        // The handler runs on the Runner host, so it is deferred rather than called inside Enter.
        scenes.OnEnterAfterTransition(host, Scene.Main, _ => entered = true);

        scenes.BeginTransition();
        scenes.Enter(Scene.Main);
        Engine.Step(5);
        Assert.False(entered);

        scenes.EndTransition();
        // Two frames after EndTransition, the held handler has run.
        Engine.Step(2);
        Assert.True(entered);
    }
}

/// <summary>An empty behaviour to run coroutines on.</summary>
public class Runner : MonoBehaviour { }
