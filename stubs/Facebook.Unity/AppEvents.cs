// Stand-in for Facebook.Unity.AppEventName and AppEventParameterName (Facebook SDK for Unity): the
// names of the App Events the game logs.
namespace Facebook.Unity
{
    /// <summary>Names of standard App Events.</summary>
    public static class AppEventName
    {
        /// <summary>The player completed registration.</summary>
        public const string CompletedRegistration = "fb_mobile_complete_registration";
        /// <summary>The player reached a level.</summary>
        public const string AchievedLevel = "fb_mobile_level_achieved";
        /// <summary>The player started a purchase.</summary>
        public const string InitiatedCheckout = "fb_mobile_initiated_checkout";
        /// <summary>The player spent in-game credits.</summary>
        public const string SpentCredits = "fb_mobile_spent_credits";
        /// <summary>The player unlocked an achievement.</summary>
        public const string UnlockedAchievement = "fb_mobile_achievement_unlocked";
        /// <summary>The player viewed content.</summary>
        public const string ViewedContent = "fb_mobile_content_view";
    }

    /// <summary>Names of standard App Event parameters.</summary>
    public static class AppEventParameterName
    {
        /// <summary>The level.</summary>
        public const string Level = "fb_level";
        /// <summary>The content's id.</summary>
        public const string ContentID = "fb_content_id";
        /// <summary>The content's type.</summary>
        public const string ContentType = "fb_content_type";
        /// <summary>The currency.</summary>
        public const string Currency = "fb_currency";
        /// <summary>A description.</summary>
        public const string Description = "fb_description";
        /// <summary>The number of items.</summary>
        public const string NumItems = "fb_num_items";
    }
}
