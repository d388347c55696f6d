// Stand-in for UnityEngine.Debug: prints what the game logs.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static Action<string> LogSink = DefaultSink;

        private static void DefaultSink(string line)
        {
            Console.Out.WriteLine(line);
        }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        public static void Log(object message)
        {
            LogSink(Text(message));
        }

        public static void LogWarning(object message)
        {
            LogSink("Warning: " + Text(message));
        }

        public static void LogError(object message)
        {
            LogSink("Error: " + Text(message));
        }

        public static void LogException(Exception exception)
        {
            LogSink("Exception: " + exception);
        }
    }
}
