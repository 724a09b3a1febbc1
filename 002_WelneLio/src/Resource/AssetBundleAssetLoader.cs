using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Reads assets from the game's asset bundles, which lie under
/// StreamingAssets/AssetBundles/&lt;platform&gt;/&lt;bundle name&gt;. After InitializeAsync has opened the
/// bundles, an asset is named by its path inside a bundle without extension, e.g.
/// "Json/Master/ItemMaster"; letter case does not matter, and the path may be the tail of the
/// asset's full name. Global, since callers in every namespace use it.
/// </summary>
public static class AssetBundleAssetLoader
{
    private static readonly Dictionary<string, AssetBundle> Bundles = new Dictionary<string, AssetBundle>();
    private static readonly Dictionary<string, (AssetBundle Bundle, string AssetName)> Assets = new Dictionary<string, (AssetBundle, string)>();

    /// <summary>
    /// The folder of the bundles for this platform.
    /// </summary>
    private static string BundleFolder =>
        Path.Combine(Application.streamingAssetsPath, "AssetBundles", BrateVo.DotRike.AssetBundleManager.Utility.GetPlatformName());

    /// <summary>
    /// Opens the named bundles; one already open is kept. The task fails when a bundle is missing.
    /// </summary>
    public static Task InitializeAsync(params string[] bundleNames)
    {
        try
        {
            foreach (var name in bundleNames)
            {
                if (Bundles.TryGetValue(name, out var opened) && opened != null) continue;

                var bundle = AssetBundle.LoadFromFile(Path.Combine(BundleFolder, name));
                if (bundle == null) throw new FileNotFoundException($"Asset bundle {name} is not in {BundleFolder}.");
                Bundles[name] = bundle;

                // A name already served by a bundle opened earlier stays with that bundle.
                foreach (var assetName in bundle.GetAllAssetNames())
                {
                    foreach (var key in KeysOf(assetName))
                    {
                        if (!Assets.TryGetValue(key, out var served) || served.Bundle == null) Assets[key] = (bundle, assetName);
                    }
                }
            }
            return Task.CompletedTask;
        }
        catch (Exception e)
        {
            return Task.FromException(e);
        }
    }

    public static bool IsContains(string path)
    {
        return Assets.TryGetValue(Normalize(path), out var found) && found.Bundle != null;
    }

    /// <summary>
    /// The asset as a T, or null when no open bundle has it or can make it.
    /// </summary>
    public static T Load<T>(string path) where T : Object
    {
        return Load(path, typeof(T)) as T;
    }

    public static Object Load(string path, Type type)
    {
        if (Assets.TryGetValue(Normalize(path), out var found) && found.Bundle != null) return found.Bundle.LoadAsset(found.AssetName, type);

        // No bundle has a file of that name, but the engine may still make the asset (a prefab is
        // made from the view class of its name), so the first open bundle is asked.
        var bundle = Bundles.Values.FirstOrDefault(x => x != null);
        return bundle == null ? null : bundle.LoadAsset(path, type);
    }

    /// <summary>
    /// The asset and its sub-assets (the sprites of an atlas, for example) that are a T; empty when
    /// no open bundle has the asset or can make it.
    /// </summary>
    public static T[] LoadAll<T>(string path)
    {
        var type = typeof(Object).IsAssignableFrom(typeof(T)) ? typeof(T) : typeof(Object);
        if (!Assets.TryGetValue(Normalize(path), out var found) || found.Bundle == null)
        {
            // As in Load, the engine may still make what no bundle has, so the first open bundle is asked.
            var bundle = Bundles.Values.FirstOrDefault(x => x != null);
            return bundle == null ? new T[0] : bundle.LoadAssetWithSubAssets(path, type).OfType<T>().ToArray();
        }
        return found.Bundle.LoadAssetWithSubAssets(found.AssetName, type).OfType<T>().ToArray();
    }

    /// <summary>
    /// Every tail of the asset's path, so that "assets/json/master/itemmaster.json" is found as
    /// "json/master/itemmaster", "master/itemmaster" and "itemmaster".
    /// </summary>
    private static IEnumerable<string> KeysOf(string assetName)
    {
        var parts = Normalize(assetName).Split('/');
        for (var i = 0; i < parts.Length; i++) yield return string.Join("/", parts, i, parts.Length - i);
    }

    private static string Normalize(string path)
    {
        var p = path.Replace('\\', '/').Trim('/').ToLowerInvariant();
        var slash = p.LastIndexOf('/');
        var dot = p.LastIndexOf('.');
        return dot > slash ? p.Substring(0, dot) : p;
    }
}
