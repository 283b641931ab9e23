// Stand-in for the Unity engine (UnityEngine.Debug): log lines go to the player loop's console
// (PlayerLoop.Out), warnings and errors marked as such. Safe to call from background threads.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string prefix, object message)
        {
            var output = PlayerLoop.Out;
            lock (output)
            {
                output.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
                output.Flush();
            }
        }

        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogException(Exception exception) => Write("Exception: ", exception);
    }
}
