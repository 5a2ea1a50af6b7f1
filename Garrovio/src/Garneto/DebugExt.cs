/*
 * Log lines with a severity header: errors go to Debug's error log, information and notes to the
 * plain log. The format forms take string.Format arguments.
 */
using UnityEngine;

namespace Garneto
{
    public static class DebugExt
    {
        public static void DebugError(string format, params object[] args)
        {
            Debug.LogErrorFormat("[ERROR] " + format, args);
        }

        public static void DebugInfo(string format, params object[] args)
        {
            Debug.LogFormat("[INFO] " + format, args);
        }

        public static void DebugNote(string message)
        {
            Debug.Log("[NOTE] " + message);
        }
    }
}
