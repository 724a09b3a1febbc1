// Stand-in for the Unity engine: UnityEngine.Resources, reading files under <dataPath>/Resources/<path>.<any extension>
// (text and data as TextAsset, PNG images as Texture2D/Sprite with their size). A GameObject (or a component of one)
// that no file holds is built from the script its path names, else is a blank art object (see Prefabs.cs); art that
// no file holds is a blank placeholder; an asset of no stated kind (a plain Object) that no file holds is a prefab
// when its path names a script, else a placeholder of the kind the project casts such loads to (see Prefabs.cs).
// Loaded assets are kept, so the same path gives the same object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> s_Loaded = new Dictionary<(string, Type), Object>();

        static Resources()
        {
            Engine.Resetting += s_Loaded.Clear;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null)
            {
                return null;
            }
            var key = (path.Replace('\\', '/').ToLowerInvariant(), systemTypeInstance);
            if (s_Loaded.TryGetValue(key, out var cached) && cached != null)
            {
                return cached;
            }
            var file = FindFile(Path.Combine(Application.dataPath, "Resources"), path);
            var asset = AssetFiles.Read(file, path, systemTypeInstance);
            if (asset != null)
            {
                s_Loaded[key] = asset;
            }
            return asset;
        }

        /// <summary>The file under root whose path without extension is the given path (case-insensitive), or null.</summary>
        internal static string FindFile(string root, string path)
        {
            path = path.Replace('\\', '/').Trim('/');
            var full = Path.Combine(root, path);
            if (File.Exists(full))
            {
                return full;
            }
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            var name = Path.GetFileName(full);
            foreach (var f in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
            {
                if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                var fn = Path.GetFileName(f);
                if (string.Equals(Path.GetFileNameWithoutExtension(fn), name, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(fn, name, StringComparison.OrdinalIgnoreCase))
                {
                    return f;
                }
            }
            return null;
        }
    }

    /// <summary>Turns a file (or its absence) into the asset of the type asked for.</summary>
    internal static class AssetFiles
    {
        private static readonly string[] s_Images = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp" };
        private static readonly string[] s_Sounds = { ".wav", ".mp3", ".ogg", ".aif", ".aiff" };

        internal static Object Read(string file, string assetPath, Type type)
        {
            // An asset is named after its file (as the file's name is written), else after the path asked for.
            var name = Path.GetFileNameWithoutExtension(file ?? assetPath.Replace('\\', '/').TrimEnd('/'));
            if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
            {
                var prefab = PrefabBuilder.Build(assetPath, true);
                if ((object)prefab == null)
                {
                    return null;
                }
                return type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
            }
            if (file == null)
            {
                if (type == typeof(Object))
                {
                    return PrefabBuilder.Build(assetPath, false) ?? PrefabBuilder.PlainAssetPlaceholder(name);
                }
                if (IsArt(type))
                {
                    return PrefabBuilder.Placeholder(type, name);
                }
                return null;
            }
            var ext = Path.GetExtension(file).ToLowerInvariant();
            if (type == typeof(Sprite))
            {
                var tex = Texture2D.FromFile(file, name);
                return Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
            if (type == typeof(Texture) || type == typeof(Texture2D) || type == typeof(Object) && s_Images.Contains(ext))
            {
                return Texture2D.FromFile(file, name);
            }
            if (type == typeof(AudioClip) || type == typeof(Object) && s_Sounds.Contains(ext))
            {
                return new AudioClip { name = name };
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                return new TextAsset(File.ReadAllBytes(file), name);
            }
            if (IsArt(type))
            {
                return PrefabBuilder.Placeholder(type, name);
            }
            return null;
        }

        internal static bool IsArt(Type type) =>
            typeof(Texture).IsAssignableFrom(type) || type == typeof(Sprite) || type == typeof(AudioClip) || type == typeof(Material) ||
            type == typeof(AnimationClip) || typeof(RuntimeAnimatorController).IsAssignableFrom(type) || type == typeof(Shader);
    }
}
