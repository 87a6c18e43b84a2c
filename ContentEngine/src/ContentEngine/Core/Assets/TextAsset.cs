/*
 * Text asset storing one string per language. Its extension methods resolve a scalar reference to
 * a TextAsset, then read or write the value for a language. Reading through a reference that
 * resolves to null yields null. Writing through one throws, since there is no asset to hold the
 * value.
 */
using ContentEngine.Core.References;
using System;

namespace ContentEngine.Core.Assets
{
    public class TextAsset : LocalizableAsset<string>
    {
    }

    public static class TextAssetHelperExtensions
    {
        public static string GetValue(this ScalarReference<TextAsset> assetRef, string currentLang)
        {
            var asset = assetRef.Get();
            if(asset != null)
            {
                return asset.GetValue(currentLang);
            }
            return null;
        }

        public static void SetValue(this ScalarReference<TextAsset> assetRef, string value, string currentLang)
        {
            var asset = assetRef.Get();
            if (asset != null)
            {
                asset.SetValue(value, currentLang);
            }
            else
            {
                throw new Exception("Cannot assign a value to an invalid asset reference.");
            }
        }
    }
}
