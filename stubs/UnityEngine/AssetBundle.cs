// Stand-in for the Unity engine: UnityEngine.AssetBundle and AssetBundleManifest. An asset bundle on disk is a
// directory; its assets are the files in it (found by path or file name, with or without extension,
// case-insensitive), read as Resources reads them (prefabs built by name, art a placeholder when absent).
// Engine.Reset unloads every open bundle.
// The sprites of a sheet that no file holds (LoadAssetWithSubAssets of Sprite) are blank placeholders named
// "<sheet>_<i>" as the editor names the sprites cut from a sheet, 126 of them: the callers index a sheet by number or
// find a sprite by the number in its name, and the highest they reach is 125 (the map chip sheets, whose water chips
// run to 125; the item sheet is read up to its last item category, 21).
// A manifest bundle holds a file "AssetBundleManifest" in the engine's text manifest form
// ("Name: <bundle>" lines, each followed by its "Dependency_N: <bundle>" lines).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundleRequest : AsyncOperation
    {
        internal Object m_Asset;

        public Object asset => m_Asset;
    }

    public class AssetBundle : Object
    {
        private static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();
        private readonly string m_Directory;
        private readonly Dictionary<(string, Type), Object> m_Assets = new Dictionary<(string, Type), Object>();

        static AssetBundle()
        {
            // A reset destroys every object: the open bundles are unloaded, so no holder of one keeps reading it.
            Engine.Resetting += () => UnloadAllAssetBundles(true);
        }

        private AssetBundle(string directory)
        {
            m_Directory = directory;
            name = Path.GetFileName(directory.TrimEnd('/', '\\'));
        }

        /// <summary>The bundle at that directory, or null when there is none.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            var full = Path.GetFullPath(path);
            if (!Directory.Exists(full))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            foreach (var b in s_Loaded)
            {
                if (b.m_Directory == full && !b.m_Destroyed)
                {
                    Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                    return null;
                }
            }
            var bundle = new AssetBundle(full);
            s_Loaded.Add(bundle);
            return bundle;
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (var b in s_Loaded.ToArray())
            {
                b.Unload(unloadAllObjects);
            }
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            s_Loaded.Remove(this);
            m_Assets.Clear();
            m_Sheets.Clear();
            m_Destroyed = true;
        }

        private IEnumerable<string> Files() =>
            Directory.GetFiles(m_Directory, "*", SearchOption.AllDirectories)
                .Where(f => !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f, StringComparer.Ordinal);

        private string Relative(string file) => Path.GetRelativePath(m_Directory, file).Replace('\\', '/');

        /// <summary>The files' paths inside the bundle, lower case, as the engine lists asset names.</summary>
        public string[] GetAllAssetNames() => Files().Select(f => Relative(f).ToLowerInvariant()).ToArray();

        private string FindFile(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            var wanted = name.Replace('\\', '/').Trim('/');
            foreach (var f in Files())
            {
                var rel = Relative(f);
                var noExt = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                var fn = Path.GetFileName(rel);
                if (string.Equals(rel, wanted, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(noExt, wanted, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(fn, wanted, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(Path.GetFileNameWithoutExtension(fn), wanted, StringComparison.OrdinalIgnoreCase) ||
                    wanted.EndsWith("/" + rel, StringComparison.OrdinalIgnoreCase) ||
                    wanted.EndsWith("/" + noExt, StringComparison.OrdinalIgnoreCase))
                {
                    return f;
                }
            }
            return null;
        }

        public Object LoadAsset(string name, Type type)
        {
            if (m_Destroyed || name == null)
            {
                return null;
            }
            var key = (name.ToLowerInvariant(), type);
            if (m_Assets.TryGetValue(key, out var cached) && cached != null)
            {
                return cached;
            }
            var file = FindFile(name);
            Object asset;
            if (type == typeof(AssetBundleManifest))
            {
                asset = file == null ? null : AssetBundleManifest.Parse(File.ReadAllLines(file));
            }
            else
            {
                asset = AssetFiles.Read(file, name, type);
            }
            if (asset != null)
            {
                m_Assets[key] = asset;
            }
            return asset;
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var request = new AssetBundleRequest { m_Asset = LoadAsset(name, type) };
            request.Complete();
            return request;
        }

        /// <summary>
        /// The asset and its sub-assets: here the asset alone (one file holds one asset); the sprites of a sheet that no
        /// file holds are blank placeholders.
        /// </summary>
        public Object[] LoadAssetWithSubAssets(string name, Type type)
        {
            if (!m_Destroyed && type == typeof(Sprite) && name != null && FindFile(name) == null)
            {
                return PlaceholderSheet(name);
            }
            var asset = LoadAsset(name, type);
            return asset == null ? new Object[0] : new[] { asset };
        }

        /// <summary>How many sprites a sheet that no file holds is cut into (see the file's header).</summary>
        private const int PlaceholderSheetLength = 126;

        private readonly Dictionary<string, Object[]> m_Sheets = new Dictionary<string, Object[]>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Blank sprites named as the editor names the sprites cut from a sheet: "&lt;sheet&gt;_&lt;i&gt;".</summary>
        private Object[] PlaceholderSheet(string name)
        {
            if (!m_Sheets.TryGetValue(name, out var sheet))
            {
                var sheetName = Path.GetFileNameWithoutExtension(name.Replace('\\', '/').TrimEnd('/'));
                sheet = new Object[PlaceholderSheetLength];
                for (var i = 0; i < sheet.Length; i++)
                {
                    sheet[i] = Sprite.Placeholder(sheetName + "_" + i);
                }
                m_Sheets[name] = sheet;
            }
            return (Object[])sheet.Clone();
        }
    }

    public class AssetBundleManifest : Object
    {
        private readonly Dictionary<string, List<string>> m_Dependencies = new Dictionary<string, List<string>>();

        private AssetBundleManifest()
        {
        }

        internal static AssetBundleManifest Parse(string[] lines)
        {
            var manifest = new AssetBundleManifest { name = "AssetBundleManifest" };
            List<string> current = null;
            foreach (var raw in lines)
            {
                var line = raw.Trim();
                if (line.StartsWith("Name:", StringComparison.Ordinal))
                {
                    current = new List<string>();
                    manifest.m_Dependencies[line.Substring(5).Trim()] = current;
                }
                else if (line.StartsWith("Dependency_", StringComparison.Ordinal) && current != null)
                {
                    current.Add(line.Substring(line.IndexOf(':') + 1).Trim());
                }
            }
            return manifest;
        }

        /// <summary>Direct and indirect dependencies, each once.</summary>
        public string[] GetAllDependencies(string assetBundleName)
        {
            var result = new List<string>();
            var stack = new Stack<string>(GetDirectDependencies(assetBundleName).Reverse());
            while (stack.Count > 0)
            {
                var d = stack.Pop();
                if (d == assetBundleName || result.Contains(d))
                {
                    continue;
                }
                result.Add(d);
                foreach (var dd in GetDirectDependencies(d).Reverse())
                {
                    stack.Push(dd);
                }
            }
            return result.ToArray();
        }

        public string[] GetDirectDependencies(string assetBundleName) =>
            m_Dependencies.TryGetValue(assetBundleName, out var list) ? list.ToArray() : new string[0];
    }
}
