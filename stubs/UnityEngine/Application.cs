// Stand-in for UnityEngine.Application, SystemInfo, NetworkReachability and SystemLanguage (Unity 5
// engine): the device is an English one on a local network, the binary's genuineness can't be
// checked (the game then logs that it is altered), the data folder
// is the one named by the GAME_DATA environment variable (default "data" under the working folder),
// and opening a URL prints "open-url URL".
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>The running application and its device.</summary>
    public static class Application
    {
        /// <summary>
        /// Full path of the folder for saved data: GAME_DATA, or "data" under the working folder;
        /// made if missing.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("GAME_DATA");
                if (string.IsNullOrEmpty(folder)) folder = "data";
                folder = Path.GetFullPath(folder);
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>Frames per second the game asks for; -1, the platform's default, until set.</summary>
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>How the internet is reached: through the local network.</summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        /// <summary>The device's language: English.</summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        /// <summary>Whether the binary is unaltered: not known here, so no.</summary>
        public static bool genuine { get { return false; } }

        /// <summary>Whether genuine can be checked: not without the store's signature.</summary>
        public static bool genuineCheckAvailable { get { return false; } }

        /// <summary>Opens the URL in the browser: prints "open-url URL" to stdout.</summary>
        public static void OpenURL(string url) { Console.Out.WriteLine("open-url " + url); }
    }

    /// <summary>How the device reaches the internet.</summary>
    public enum NetworkReachability
    {
        /// <summary>Not at all.</summary>
        NotReachable,
        /// <summary>Through a local network (Wi-Fi or cable).</summary>
        ReachableViaLocalAreaNetwork
    }

    /// <summary>Languages of the device.</summary>
    public enum SystemLanguage
    {
        /// <summary>Chinese.</summary>
        Chinese,
        /// <summary>English.</summary>
        English,
        /// <summary>Simplified Chinese.</summary>
        ChineseSimplified,
        /// <summary>Traditional Chinese.</summary>
        ChineseTraditional
    }

    /// <summary>What the device's hardware and drivers are.</summary>
    public static class SystemInfo
    {
        /// <summary>The graphics API: OpenGL ES (so no Metal Y flip).</summary>
        public static string graphicsDeviceVersion { get { return "OpenGL ES 3.0 (stand-in)"; } }
    }
}
