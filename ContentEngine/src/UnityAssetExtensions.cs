/*
 * Reads and writes a LocalizableAsset's value for the current language, CE.CurrentLang, either on
 * the asset itself or through a ScalarReference to it.
 */
using UnityEngine;
using System;
using ContentEngine.App;
using ContentEngine.Core.Assets;
using ContentEngine.Core.References;

public static class UnityAssetExtensions
{
    public static T GetValue<T>(this LocalizableAsset<T> asset) where T: class
    {
        return asset[CE.CurrentLang];
    }

    public static void SetValue<T>(this LocalizableAsset<T> asset, T value) where T : class
    {
        asset[CE.CurrentLang] = value;
    }


    /// <summary>
    /// A reference that resolves to nothing reads as null, while writing through it throws.
    /// </summary>
    public static T GetValue<T>(this ScalarReference<LocalizableAsset<T>> assetRef) where T : class
    {
        var a = assetRef.Get();
        return a != null ? a.GetValue() : null;
    }
    public static void SetValue<T>(this ScalarReference<LocalizableAsset<T>> assetRef, T value) where T : class
    {
        var a = assetRef.Get();
        if (a != null)
        {
            a.SetValue(value);
        }
        else { throw new Exception("Cannot assign a value to an invalid asset reference."); }
    }
}
