// Stand-in for Elnedor.Unity.Advertisements.Advertisement and InterstitialAdvertisement (outside
// ad library): an ad placement that loads, reports when it is loaded and when a showing finished.
using System.Collections;

namespace Elnedor.Unity.Advertisements
{
    /// <summary>An ad placement of the ad service set by Manager.Initialize.</summary>
    public abstract class Advertisement
    {
        /// <summary>Handles an event of an advertisement.</summary>
        public delegate void EventHandler(Advertisement advertisement);

        /// <summary>Raised when the ad has loaded.</summary>
        public event EventHandler OnLoaded;

        /// <summary>Raised when a showing of the ad was watched to its end.</summary>
        public event EventHandler OnFinished;

        private bool loaded;

        /// <summary>The ad service's name of the placement.</summary>
        public string Placement { get; private set; }

        /// <summary>Makes the advertisement of the named placement.</summary>
        protected Advertisement(string placement)
        {
            Placement = placement;
        }

        /// <summary>Whether the ad has loaded and can be shown.</summary>
        public bool IsLoaded()
        {
            return loaded;
        }

        /// <summary>Coroutine that loads the ad; every ad loads at once, then OnLoaded is raised.</summary>
        public IEnumerator Load()
        {
            if (Manager.Adapter.IsReady(Placement))
            {
                loaded = true;
                if (OnLoaded != null) OnLoaded(this);
            }
            yield break;
        }

        /// <summary>
        /// Coroutine that shows the loaded ad; it is watched to its end at once and OnFinished is
        /// raised. An ad not loaded shows nothing.
        /// </summary>
        public IEnumerator Show()
        {
            if (!loaded) yield break;
            Manager.Adapter.Show(Placement);
            if (OnFinished != null) OnFinished(this);
        }
    }

    /// <summary>A full-screen ad between screens.</summary>
    public class InterstitialAdvertisement : Advertisement
    {
        /// <summary>Makes the ad of the named placement; a finished handler given here is added to OnFinished.</summary>
        public InterstitialAdvertisement(string placement, EventHandler onFinished) : base(placement)
        {
            if (onFinished != null) OnFinished += onFinished;
        }
    }
}
