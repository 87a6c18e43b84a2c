/*
 * Asset whose value varies by language, kept in a dictionary keyed by language code. Reads go
 * through a typed indexer that returns null for a language with no entry, and writes add or
 * replace that entry. The non-generic interface indexer forwards to the typed one. The GetValue
 * and SetValue extension methods wrap the same indexer so callers can name the language
 * explicitly.
 */
using ContentEngine.Core.Assets;
using System.Collections.Generic;
using Newtonsoft.Json;
using ContentEngine.Core.Interfaces;

namespace ContentEngine.Core.Assets
{
    public class LocalizableAsset<T> : Asset, ILocalizableAsset where T : class
    {
        private Dictionary<string, T> _localizedValues;

        object ILocalizableAsset.this[string lang]
        {
            get => this[lang];
            // A value that is not a T makes this cast throw InvalidCastException.
            set => this[lang] = (T)value;
        }

        [JsonProperty]
        public Dictionary<string, T> LocalizedValues
        {
            get
            {
                // The dictionary is recreated on read whenever it is null, including after the
                // setter stores null, so the indexer never works on a null dictionary.
                if(_localizedValues == null)
                {
                    _localizedValues = new Dictionary<string, T>();
                }
                return _localizedValues;
            }
            set => _localizedValues = value;
        }

        public T this[string lang]
        {
            get => LocalizedValues.ContainsKey(lang) ? LocalizedValues[lang] : null;
            set => LocalizedValues[lang] = value;
        }
    }

    public static class LocalizableAssetHelpers
    {
        public static T GetValue<T>(this LocalizableAsset<T> asset, string currentLang) where T : class
        {
            return asset[currentLang];
        }

        public static void SetValue<T>(this LocalizableAsset<T> asset, T value, string currentLang) where T : class
        {
            asset[currentLang] = value;
        }
    }
}
