// Stand-in for Holoville.HOTween.EaseType (HOTween tween library): the easing curves the game names.
namespace Holoville.HOTween
{
    /// <summary>The shape of a tween's progress over its duration.</summary>
    public enum EaseType
    {
        /// <summary>Even progress from start to end.</summary>
        Linear,

        /// <summary>Backs off a little past the start, then speeds up to the end.</summary>
        EaseInBack,

        /// <summary>Starts fast and slows exponentially toward the end.</summary>
        EaseOutExpo
    }
}
