/*
 * Echoes a critical error to the console and appends it, with a local timestamp, to
 * criticalexceptions.log beside the executable; the lock keeps appends from different threads
 * apart.
 */
using System;
using System.IO;

namespace Dallatro.Core
{
    internal static class Logging
    {
        internal static void LogCriticalException(string Text)
        {
            Console.WriteLine(Text);

            lock (typeof(Logging))
            {
                File.AppendAllText(Path.Combine(AppContext.BaseDirectory, "criticalexceptions.log"), DateTime.Now + ": " + Text + Environment.NewLine);
            }
        }
    }
}
