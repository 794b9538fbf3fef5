// Stand-in for UnityEngine.Debug (Unity engine API, not available here): logs go to the console.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        // In a built player Break does not pause; it is only noted here.
        public static void Break() => Console.Error.WriteLine("Debug.Break");
    }
}
