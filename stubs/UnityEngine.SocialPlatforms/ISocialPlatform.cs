// Stand-in for UnityEngine.SocialPlatforms.ISocialPlatform and ILocalUser (Unity 5 engine): a
// social platform and its signed-in user, as the game uses them.
using System;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>A social platform.</summary>
    public interface ISocialPlatform
    {
        /// <summary>The local user.</summary>
        ILocalUser localUser { get; }

        /// <summary>Reports the progress (percent) of the achievement with the id; the callback gets whether it succeeded.</summary>
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
    }

    /// <summary>The user on this device.</summary>
    public interface ILocalUser
    {
        /// <summary>Whether the user is signed in.</summary>
        bool authenticated { get; }

        /// <summary>Signs the user in; the callback gets whether it succeeded.</summary>
        void Authenticate(Action<bool> callback);
    }
}
