// Stand-in for Unity's Application, Debug, Handheld and QualitySettings (UnityEngine): the device side the scripts ask about.
using System;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability => Host.InternetReachability;

        /// <summary>
        /// Only prints the address; Unity asks the system to open it.
        /// </summary>
        public static void OpenURL(string url) => Host.Print("[url] " + url);
    }

    // Logs go to standard error, so standard output holds only what the game and the stand-ins say.
    public static class Debug
    {
        /// <summary>
        /// Fixed to false here; Unity gives true in the Editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => false;

        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("warning: ", message);
        public static void LogError(object message) => Error(message?.ToString());
        public static void LogException(Exception exception) => Error(exception.ToString());

        static void Error(string text)
        {
            Host.Errors.Add(text);
            Write("error: ", text);
        }

        static void Write(string prefix, object message) => Console.Error.WriteLine("[log] " + prefix + (message ?? "Null"));
    }

    public static class Handheld
    {
        public static void Vibrate() => Host.Print("[vibrate]");
    }

    public static class QualitySettings
    {
        static readonly string[] levels = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        static int level = levels.Length - 1;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            level = Mathf.Clamp(index, 0, levels.Length - 1);
            Host.Print("[quality] " + level + " " + levels[level]);
        }

        internal static void Clear() => level = levels.Length - 1;
    }
}
