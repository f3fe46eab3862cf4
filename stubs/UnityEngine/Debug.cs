// Stands in for the Unity engine's Debug: only the member that this project calls.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Writes messages to the console in place of the engine's log.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }
}
