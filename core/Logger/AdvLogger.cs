/*
 * Writes an error message to standard error, to SeltaVel.log in the temp folder, or to both,
 * depending on which flags are set; with neither flag set, nothing is written.
 */
using System;
using System.IO;

namespace SeltaVel.Core.Logger
{
    /// <summary>
    /// Reports errors to standard error and to SeltaVel.log in the system's temp folder.
    /// </summary>
    public static class AdvLogger
    {
        private static readonly object _fileLock = new object();

        private static string LogFilePath => Path.Combine(Path.GetTempPath(), "SeltaVel.log");

        public static void LogError(string message, LogOptions options)
        {
            if ((options & LogOptions.ConsoleLog) != 0)
            {
                Console.Error.WriteLine(message);
            }
            if ((options & LogOptions.LogToFile) != 0)
            {
                // The lock stops appends from threads in this process interleaving in the file; it
                // does nothing about other processes writing to the same path.
                lock (_fileLock)
                {
                    File.AppendAllText(LogFilePath, message + Environment.NewLine);
                }
            }
        }
    }
}
