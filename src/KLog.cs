using UnityEngine;

namespace Weltavex
{
    public static class KLog
    {
        public static void Log(string message)
        {
            Debug.Log(message);
        }

        public static void LogError(string message)
        {
            Debug.LogError(message);
        }
    }
}
