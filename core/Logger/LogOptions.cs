using System;

namespace SeltaVel.Core.Logger
{
    /// <summary>
    /// Where a message goes; combine them to send it to both.
    /// </summary>
    [Flags]
    public enum LogOptions
    {
        ConsoleLog = 1,
        LogToFile  = 2
    }
}
