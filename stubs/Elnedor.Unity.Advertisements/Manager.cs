// Stand-in for Elnedor.Unity.Advertisements.Manager (outside ad library): holds the ad service
// adapter that the advertisements load and show through.
namespace Elnedor.Unity.Advertisements
{
    /// <summary>The ad service the advertisements use.</summary>
    public static class Manager
    {
        /// <summary>The adapter given to Initialize.</summary>
        internal static UnityAdsAdapter Adapter { get; private set; }

        /// <summary>Sets the ad service adapter that every advertisement loads and shows through.</summary>
        public static void Initialize(UnityAdsAdapter adapter)
        {
            Adapter = adapter;
        }
    }
}
