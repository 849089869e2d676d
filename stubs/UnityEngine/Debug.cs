// Stand-in for Unity's UnityEngine.Debug (engine not available here): writes each log to standard output.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object pMessage)
        {
            Console.WriteLine(Text(pMessage));
        }

        public static void LogWarning(object pMessage)
        {
            Console.WriteLine("Warning: " + Text(pMessage));
        }

        public static void LogError(object pMessage)
        {
            Console.WriteLine("Error: " + Text(pMessage));
        }

        /// <summary>
        /// Internal here, whereas Unity's Debug.LogException is public to game code.
        /// </summary>
        internal static void LogException(Exception pException)
        {
            Console.WriteLine("Exception: " + pException.GetType().FullName + ": " + pException.Message);
            Console.WriteLine(new StackTrace(pException, false).ToString().TrimEnd());
        }

        static string Text(object pMessage)
        {
            return pMessage == null ? "Null" : pMessage.ToString();
        }
    }
}
