/*
 * Holds the app-wide data repository, file cache handler and event hub as static properties.
 * CurrentLang returns the code set on it or, when none is set, the default language code read
 * through Data, whose LanguageSettings.Get adds a settings record if none exists.
 */
using ContentEngine.Core.Configuration;
using ContentEngine.Core.Interfaces;
using ContentEngine.Services.Events;
using System;

namespace ContentEngine.App
{
    public static class CE
    {
        static CE()
        {
            Events = new DataEvents();
        }

        public static IRepo<IPoco, Guid>    Data   { get; set; }
        public static IFileCacheHandler     Files  { get; set; }

        public static DataEvents Events { get; private set; }

        private static string _currentLang;
        public static string CurrentLang
        {
            get
            {
                return _currentLang != null ? _currentLang : LanguageSettings.Get(Data).Default.Code;
            }
            set
            {
                _currentLang = value;
            }
        }

    }
}
