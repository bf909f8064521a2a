// Stand-in for UnityEngine.Social (Unity 5 engine): the game's way to the active social platform
// (Google Play Games once it is activated).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>The active social platform.</summary>
    public static class Social
    {
        /// <summary>The platform the calls go to (set when a platform activates itself).</summary>
        public static ISocialPlatform Active { get; set; }

        /// <summary>The local user of the active platform.</summary>
        public static ILocalUser localUser { get { return Active.localUser; } }

        /// <summary>Reports the progress (percent) of the achievement with the id to the active platform.</summary>
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }
    }
}
