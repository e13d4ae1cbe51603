/*
 * Appends plain-text lines to two files under the mod folder. Log and LogWarning write to the log
 * file behind the current indentation prefix. LogError writes to the error file with an ERROR tag
 * and a blank line after it. ResetLog empties both files, and Indent and Undent grow and shrink a
 * static two-space prefix, so they are meant to be paired.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MixedGenderTroops.Utility
{
    internal static class Logger
    {
        static string indentation = "";
        internal static void Log(string message)
        {
            // Each call opens, appends to and closes the file, so lines are on disk as soon as
            // they are logged.
            File.AppendAllText(PathProvider.LogFilePath, indentation + message + Environment.NewLine);
        }
        internal static void LogError(string message)
        {
            File.AppendAllText(PathProvider.ErrorFilePath, "ERROR: " + message + Environment.NewLine + Environment.NewLine);
        }
        internal static void LogError(Exception e)
        {
            LogError(e.Message + Environment.NewLine + e.StackTrace);
        }
        internal static void LogWarning(string message)
        {
            Log("WARNING: " + message);
        }
        internal static void ResetLog()
        {
            File.WriteAllText(PathProvider.LogFilePath, String.Empty);
            File.WriteAllText(PathProvider.ErrorFilePath, String.Empty);
        }
        internal static void Indent(string message = null)
        {
            if (message != null) Log(message);
            indentation = indentation + "  ";
        }
        internal static void Undent()
        {
            // The prefix only ever grows in steps of two, so a length above one means at least one
            // step can be removed; at depth zero extra Undent calls do nothing.
            if (indentation.Length > 1) indentation = indentation.Remove(indentation.Length - 2);
        }
    }
}
