/*
 * Static Debug overloads take a message, a mode with a message, or an exception; their bodies are
 * empty, so a call returns at once with no output.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace TCheckerLoader
{
    public static class Global
    {
        public enum DebugMode
        {
            Debug = 0,
        }

        public static void Debug(string debugTxt)
        {
        }
        public static void Debug(DebugMode mode, string debugTxt)
        {
        }

        public static void Debug(Exception ex)
        {
        }
    }
}
