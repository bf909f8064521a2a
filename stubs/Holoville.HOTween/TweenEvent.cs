// Stand-in for Holoville.HOTween.TweenEvent and TweenDelegate (HOTween tween library): the data a
// completion callback gets and the callback types.
namespace Holoville.HOTween
{
    /// <summary>What a tween callback is given: the parameters passed when the tween was made.</summary>
    public class TweenEvent
    {
        /// <summary>The parameters given with the callback, in the order they were passed.</summary>
        public readonly object[] parms;

        /// <summary>Makes the event data for a callback with the given parameters.</summary>
        public TweenEvent(object[] parms)
        {
            this.parms = parms;
        }
    }

    /// <summary>The callback types of tweens.</summary>
    public static class TweenDelegate
    {
        /// <summary>A callback with no data.</summary>
        public delegate void TweenCallback();

        /// <summary>A callback given the tween's event data and its parameters.</summary>
        public delegate void TweenCallbackWParms(TweenEvent p_callbackData);
    }
}
