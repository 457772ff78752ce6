// Plain stand-in for the Unity engine's Application: always playing; OpenURL is printed and kept.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Warning,
        Log,
        Exception
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        // The URLs handed to the platform (no browser here).
        public static readonly List<string> openedUrls = new List<string>();

        public static bool isPlaying => true;
        /// <summary>
        /// Fixed at false, so code that runs only in the editor never runs here.
        /// </summary>
        public static bool isEditor => false;

        public static bool IsPlaying(Object obj) => true;

        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL " + url);
            openedUrls.Add(url);
        }

        internal static void Log(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            (type == LogType.Log ? Console.Out : Console.Error).WriteLine(type == LogType.Log ? text : type + ": " + text);
            string trace = message is Exception e ? e.StackTrace ?? "" : "";
            logMessageReceived?.Invoke(text, trace, type);
        }
    }
}
