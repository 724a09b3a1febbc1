using System.Collections.Generic;
using System.Threading.Tasks;

namespace WelneLio.Resource
{
    /// <summary>
    /// Loads assets by path. A null task, rather than a failed one, means the provider does not
    /// have the asset, so that a group can ask the next provider.
    /// </summary>
    public interface IResourceProvider
    {
        Task<T> LoadAsync<T>(string path);

        Task<IEnumerable<T>> LoadAllAsync<T>(string path);
    }
}
