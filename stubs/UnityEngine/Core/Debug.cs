// Stand-in for UnityEngine.Debug: prints what the game logs.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Every level goes to standard output, prefixed, rather than to Unity's log.
        /// </summary>
        private static void Write(string line)
        {
            Console.Out.WriteLine(line);
        }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        public static void Log(object message)
        {
            Write(Text(message));
        }

        public static void LogWarning(object message)
        {
            Write("Warning: " + Text(message));
        }

        public static void LogError(object message)
        {
            Write("Error: " + Text(message));
        }

        public static void LogException(Exception exception)
        {
            Write("Exception: " + exception);
        }
    }
}
