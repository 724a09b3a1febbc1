using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace WelneLio.Resource
{
    /// <summary>
    /// Serves the raw data of the inner provider's text assets: asked for a string it gives the
    /// asset's text, asked for a byte[] its bytes. Anything else, and every LoadAllAsync, is passed
    /// to the inner provider.
    /// </summary>
    public class RawDataResourceProvider : IResourceProvider
    {
        private readonly IResourceProvider _inner;

        public RawDataResourceProvider(IResourceProvider inner)
        {
            _inner = inner;
        }

        public Task<T> LoadAsync<T>(string path)
        {
            if (typeof(T) == typeof(string) || typeof(T) == typeof(byte[]))
            {
                var task = _inner.LoadAsync<TextAsset>(path);
                return task?.ContinueWith(t => (T)ToRawData(t.Result, typeof(T)), TaskContinuationOptions.ExecuteSynchronously);
            }
            return _inner.LoadAsync<T>(path);
        }

        public Task<IEnumerable<T>> LoadAllAsync<T>(string path)
        {
            return _inner.LoadAllAsync<T>(path);
        }

        private static object ToRawData(TextAsset asset, System.Type type)
        {
            if (asset == null) return null;
            return type == typeof(string) ? (object)asset.text : asset.bytes;
        }
    }
}
