// Stand-in for UnityEngine.Debug (Unity 5 engine): Log to stdout, warnings and errors to stderr.
using System;

namespace UnityEngine
{
    /// <summary>Logging.</summary>
    public static class Debug
    {
        /// <summary>Prints to stdout.</summary>
        public static void Log(object message) { Console.Out.WriteLine(message); }

        /// <summary>Prints to stderr.</summary>
        public static void LogWarning(object message) { Console.Error.WriteLine("warning: " + message); }

        /// <summary>Prints to stderr.</summary>
        public static void LogError(object message) { Console.Error.WriteLine("error: " + message); }

        /// <summary>Prints an exception to stderr.</summary>
        public static void LogException(Exception exception) { Console.Error.WriteLine("exception: " + exception); }
    }
}
