// Stand-in for the analytics SDK (the vendor side behind FirebaseAnalyticsManager).
using System.Collections.Generic;

namespace Sdk
{
    /// <summary>Records the screens logged; nothing is sent.</summary>
    public static class AnalyticsService
    {
        private static readonly List<string> screens = new List<string>();

        public static IReadOnlyList<string> Screens
        {
            get { return screens; }
        }

        public static void LogScreen(string screenName)
        {
            screens.Add(screenName);
        }
    }
}
