// Stand-in for Facebook.Unity.AccessToken (Facebook SDK for Unity): the signed-in user's token.
using System.Collections.Generic;

namespace Facebook.Unity
{
    /// <summary>The token of a signed-in user.</summary>
    public class AccessToken
    {
        internal AccessToken(string userId, IEnumerable<string> permissions)
        {
            UserId = userId;
            Permissions = permissions;
        }

        /// <summary>The token of the signed-in user, or null when nobody is signed in.</summary>
        public static AccessToken CurrentAccessToken { get; internal set; }

        /// <summary>The user's id.</summary>
        public string UserId { get; private set; }

        /// <summary>The permissions granted.</summary>
        public IEnumerable<string> Permissions { get; private set; }
    }
}
