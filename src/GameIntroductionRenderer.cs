/*
 * Plays an intro screen. Open shows it and chains the steps in order: call the started handler,
 * wait for assets to report loaded, then wait for a touch or a minimum time. It then plays the
 * mask state and closes the view after the length of the mask clip.
 */
using UnityEngine;

[DisallowMultipleComponent]
[Resource("Prefabs", "UI", "UI_Intro")]
public class GameIntroductionRenderer : GameInterfaceRenderer<GameIntroductionRenderer>
{
    public delegate void IntroductionStartedHandler();
    public delegate bool AssetLoadedHandler();

    [SerializeField]
    protected float delay;

    [SerializeField]
    protected string mask;

    [SerializeField]
    protected string maskAnimation;

    [SerializeField]
    protected Animator animator;

    public void Open(IntroductionStartedHandler handler, AssetLoadedHandler loaded)
    {
        // The deadline is now plus delay plus the longest clip in the controller, e.g. a delay of
        // 1 with clips of 2.5 and 1.2 seconds gives now + 3.5.
        var untilTime = Time.time + delay + this.GetAnimatorTime(this.animator);
        Open(this);
        StartCoroutine(Coroutine.Chain(this,
            Coroutine.Do(() => { handler(); }),
            Coroutine.Until<bool>(() => { return loaded(); }, true),
            Coroutine.Until<bool>(() => { return Input.touchCount > 0 || Time.time >= untilTime; }, true),
            Coroutine.Do(() => { animator.Play(mask); }),
            Coroutine.Delayed(() => { Close(this); }, this.GetAnimatorTime(this.animator, this.maskAnimation))
        ));
    }

    /// <summary>
    /// Returns the length of the longest clip, or 0 when the controller has no clips.
    /// </summary>
    protected float GetAnimatorTime(Animator animator)
    {
        var maxTime = 0.0f;
        var clips = animator.runtimeAnimatorController.animationClips;
        foreach(var clip in clips)
        {
            maxTime = Mathf.Max(maxTime, clip.length);
        }
        return maxTime;
    }

    /// <summary>
    /// Matches the clip name exactly and returns 0 when no clip has that name, which makes the
    /// close delay zero.
    /// </summary>
    protected float GetAnimatorTime(Animator animator, string name)
    {
        var clips = animator.runtimeAnimatorController.animationClips;
        foreach(var clip in clips)
        {
            if (clip.name == name)
            {
                return clip.length;
            }
        }
        return 0.0f;
    }
}
