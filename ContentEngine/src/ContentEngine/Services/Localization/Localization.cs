/*
 * Stores and looks up translated text as TextAsset pocos in a repo, one asset per key, each
 * holding values per language. Each key maps deterministically to the asset's Guid, so reads and
 * writes of the same key meet the same asset without any index. The string and enum Localize
 * extensions build on GetTranslation.
 */
using ContentEngine.Core.Assets;
using ContentEngine.Core.Helpers;
using ContentEngine.Core.Interfaces;
using ContentEngine.Core.Tags;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ContentEngine.Services.Localization
{
    /// <summary>
    /// Provides methods to localize strings.
    /// </summary>
    public static class LocalizationHelpers
    {
        static MD5CryptoServiceProvider hashMaker;

        /// <summary>
        /// Returns null both when no asset exists for the key and when the asset has no value for
        /// lang.
        /// </summary>
        public static string GetTranslation(IRepo<IPoco, Guid> repo, string key, string lang)
        {
            Guid uid = GenerateGuidFromString(key);
            var asset = repo.Get<TextAsset>(uid);
            if (asset != null)
            {
                if (asset.LocalizedValues.ContainsKey(lang))
                {
                    return asset[lang];
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Creates the asset on first use, tagged as internal localization data, then sets the
        /// language value. Update is called even right after Add.
        /// </summary>
        public static void SetTranslation(IRepo<IPoco, Guid> repo, string key, string lang, string value)
        {
            Guid uid = GenerateGuidFromString(key);
            var asset = repo.Get<TextAsset>(uid);
            if (asset == null)
            {
                asset = new TextAsset()
                {
                    UID = uid,
                    Name = "Translation: " + key,
                };
                asset.AddSysTags("sys_internal", "sys_localization");
                repo.Add(asset);
            }
            asset[lang] = value;
            repo.Update(asset);
        }

        /// <summary>
        /// Unlike GetTranslation, this falls back to the key itself when no asset exists.
        /// </summary>
        private static String LocalizeString(IRepo<IPoco, Guid> repo, string key, string lang)
        {
            Guid uid = GenerateGuidFromString(key);
            var asset = repo.Get<TextAsset>(uid);
            return asset != null ? asset[lang] : key;
        }

        /// <summary>
        /// Returns a Guid (deterministically) constructed from a string.
        /// </summary>
        public static Guid GenerateGuidFromString(string str)
        {
            // One MD5 instance is created lazily and reused for every call.
            if (hashMaker == null)
            {
                hashMaker = new MD5CryptoServiceProvider();
            }
            //The pad string must match the one used in other locations.
            byte[] byteHash = Encoding.UTF8.GetBytes("lclzn-" + str);
            // MD5 yields exactly 16 bytes, the length the Guid constructor requires, and equal
            // keys always yield the same Guid.
            byte[] hash = hashMaker.ComputeHash(byteHash);
            return new Guid(hash);
        }
    }

    public static class StaticExtensions
    {
        /// <summary>
        /// Retrieves the localized text for a key.
        /// </summary>
        public static string Localize(this string s, IRepo<IPoco, Guid> repo, string currentLang)
        {
            return LocalizationHelpers.GetTranslation(repo, s, currentLang);
        }
        /// <summary>
        /// Translates an enum.  Enums are stored in the format TypeName.ValueName. 
        /// e.g. Pet.Rat, Pet.Cat, Pet.Emu. 
        /// </summary>
        public static string Localize(this Enum s, IRepo<IPoco, Guid> repo, string currentLang)
        {
            // The key is the enum type's short name without its namespace, a dot, then the value
            // name, so Pet.Cat looks up "Pet.Cat".
            return (s.GetType().Name + "." + s.ToString()).Localize(repo, currentLang);
        }
    }
}
