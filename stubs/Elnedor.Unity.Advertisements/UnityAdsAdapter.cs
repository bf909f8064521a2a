// Stand-in for Elnedor.Unity.Advertisements.UnityAdsAdapter (outside ad library, over the Unity Ads
// service): every placement is ready, and showing an ad finishes it at once.
using System;

namespace Elnedor.Unity.Advertisements
{
    /// <summary>The ad service: every placement has an ad ready, and a shown ad is watched to its end at once.</summary>
    public class UnityAdsAdapter
    {
        /// <summary>Whether the placement has an ad ready to show: always.</summary>
        internal bool IsReady(string placement)
        {
            return true;
        }

        /// <summary>Shows the placement's ad, which is watched to its end at once; prints the placement.</summary>
        internal void Show(string placement)
        {
            Console.WriteLine("advertisement-shown " + placement);
        }
    }
}
