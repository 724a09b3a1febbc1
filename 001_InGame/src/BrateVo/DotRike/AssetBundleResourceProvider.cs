/*
 * Serves resource loads from AssetBundleAssetLoader. A path is prefixed with RootPath, checked
 * with IsContains and loaded synchronously, and the result is wrapped in an already-completed
 * task. The generic methods call untyped helpers and cast the result back through OnSuccess. A
 * miss returns null rather than a task, and the ?. operator passes that null on to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GeneratedCommon.Tasks;
using WelneLio.Resource;

namespace BrateVo.DotRike
{
    /// <inheritdoc/>
    public class AssetBundleResourceProvider : IResourceProvider, IDisposable
    {
        /// <inheritdoc />
        public string RootPath { get; set; }

        private string GetFullPath(string path)
        {
            // RootPath "ui" and path "icon" give "ui/icon"; a null RootPath leaves the path as it
            // is.
            return (RootPath == null) ? path : RootPath + "/" + path;
        }

        private Task<object> LoadAsyncInternal(string path, Type type)
        {
            var fullPath = GetFullPath(path);
            if (!AssetBundleAssetLoader.IsContains(fullPath)) {
                return null;
            }

            return Task.FromResult<object>(AssetBundleAssetLoader.Load(fullPath, type));
        }

        /// <inheritdoc />
        public Task<T> LoadAsync<T>(string path)
        {
            var task = LoadAsyncInternal(path, typeof(T));
            return task?.OnSuccess(r => (T)r);
        }

        private Task<IEnumerable<object>> LoadAllAsyncInternal(string path, Type type)
        {
            var fullPath = GetFullPath(path);
            if (!AssetBundleAssetLoader.IsContains(fullPath)) {
                return null;
            }

            var items = AssetBundleAssetLoader.LoadAll<object>(fullPath).Where(type.IsInstanceOfType).ToArray();
            // Objects that are not of the requested type are dropped; if none remain, null is
            // returned, as for a missing path.
            return items.Length > 0 ? Task.FromResult(items.AsEnumerable()) : null;
        }

        /// <inheritdoc />
        public Task<IEnumerable<T>> LoadAllAsync<T>(string path)
        {
            var task = LoadAllAsyncInternal(path, typeof(T));
            return task?.OnSuccess(r => r.Cast<T>());
        }

        /// <inheritdoc />
        public void Dispose()
        {
        }
    }
}
