// Stand-in for GooglePlayGames.PlayGamesPlatform and GooglePlayGames.BasicApi.UIStatus (Google Play
// Games plugin for Unity): sign-in succeeds for a local user; reported achievement progress is kept
// and printed; the achievements UI prints it. Answers arrive on the next frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    /// <summary>How a UI of the service ended.</summary>
    public enum UIStatus
    {
        /// <summary>The UI was shown and closed.</summary>
        Valid = 1
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    /// <summary>The Google Play Games service as a social platform.</summary>
    public class PlayGamesPlatform : ISocialPlatform
    {
        private class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }

            public void Authenticate(Action<bool> callback)
            {
                Later(() =>
                {
                    authenticated = true;
                    Debug.Log("gpgs-sign-in");
                    callback(true);
                });
            }
        }

        private readonly LocalUser user = new LocalUser();
        private readonly Dictionary<string, double> achievements = new Dictionary<string, double>();

        private PlayGamesPlatform()
        {
        }

        /// <summary>The platform.</summary>
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        /// <summary>Makes the platform the active one of UnityEngine.Social.</summary>
        public static void Activate()
        {
            Social.Active = Instance;
        }

        /// <summary>The local user.</summary>
        public ILocalUser localUser { get { return user; } }

        /// <summary>Whether the local user is signed in.</summary>
        public bool IsAuthenticated()
        {
            return user.authenticated;
        }

        /// <summary>Signs the local user out.</summary>
        public void SignOut()
        {
            user.authenticated = false;
            Debug.Log("gpgs-sign-out");
        }

        /// <summary>Keeps and prints the progress of the achievement while signed in; the callback follows on the next frame.</summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            var success = user.authenticated;
            if (success)
            {
                achievements[achievementID] = progress;
                Debug.Log("gpgs-achievement " + achievementID + " " + progress.ToString(CultureInfo.InvariantCulture));
            }
            Later(() => callback(success));
        }

        /// <summary>Prints every achievement's kept progress; the callback follows on the next frame.</summary>
        public void ShowAchievementsUI(Action<UIStatus> callback)
        {
            Debug.Log("gpgs-achievements-ui " + achievements.Count);
            foreach (var entry in achievements)
                Debug.Log("  " + entry.Key + " " + entry.Value.ToString(CultureInfo.InvariantCulture));
            Later(() => callback(UIStatus.Valid));
        }

        /// <summary>Runs the service's answer on the next frame; an exception in it is logged, as for a message.</summary>
        private static void Later(Action answer)
        {
            Engine.NextFrame(() =>
            {
                try { answer(); }
                catch (Exception e) { Debug.LogException(e); }
            });
        }
    }
}
