/*
 * Minimal static log dispatcher. Callbacks register under one Level, and Write invokes only the
 * callbacks registered under the exact level of the message. The listener table is created lazily
 * and shared across the whole process.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ContentEngine.Core
{
    public static class Log
    {
        public enum Level
        {
            ERROR = 1,
            WARNING = 2,
            INFO = 3,
            VERBOSE = 4,
        }

        /// <summary>
        /// Maps each level to its callbacks; a level gets an entry only once a listener is added
        /// for it.
        /// </summary>
        static Dictionary<Level, List<Action<string>>> _listeners;

        static private Dictionary<Level, List<Action<string>>> Listeners
        {
            get
            {
                if (_listeners == null)
                {
                    _listeners = new Dictionary<Level, List<Action<string>>>();
                }

                return _listeners;
            }
        }

        public static void AddListener(Level logLevel, Action<string> callback)
        {
            if (!Listeners.ContainsKey(logLevel))
            {
                Listeners[logLevel] = new List<Action<string>>();
            }

            // Nothing stops the same callback being added twice, in which case it is called twice
            // per message.
            Listeners[logLevel].Add(callback);
        }

        public static void RemoveListener(Level logLevel, Action<string> callback)
        {
            if (Listeners.ContainsKey(logLevel))
            {
                // List.Remove drops only the first matching delegate.
                Listeners[logLevel].Remove(callback);
            }
        }

        /// <summary>
        /// There is no threshold behaviour. A listener on WARNING does not receive ERROR messages,
        /// and a call with no level is sent only to VERBOSE listeners.
        /// </summary>
        public static void Write(string msg, [Optional, DefaultParameterValue(Level.VERBOSE)] Level logLevel)
        {
            if (Listeners.ContainsKey(logLevel))
            {
                var list = Listeners[logLevel];
                // Iterates by index with a fresh Count on each pass, so a callback that adds a
                // listener to the same level makes that listener run in this same Write.
                for (var i=0;i<list.Count;i++)
                {
                    Listeners[logLevel][i](msg);
                }
            }
        }


    }
}
