/*
 * Writes error and info messages to standard error with a level prefix; an error also appends the
 * exception's text when one is given.
 */
using System;

namespace Leap.Timesheet.Common
{
    public static class LogHelper
    {
        public static void LogError(string message, Exception exc = null)
        {
            Console.Error.WriteLine("ERROR " + message + (exc == null ? "" : " " + exc));
        }

        public static void LogInfo(string message)
        {
            Console.Error.WriteLine("INFO " + message);
        }
    }
}
