using System.Collections.Generic;
using System.Threading.Tasks;

namespace WelneLio.Resource
{
    /// <summary>
    /// Asks its children in order; the first one that has the asset serves it. Null when none
    /// has it.
    /// </summary>
    public class ResourceProviderGroup : IResourceProvider
    {
        public IList<IResourceProvider> Children { get; } = new List<IResourceProvider>();

        public Task<T> LoadAsync<T>(string path)
        {
            foreach (var child in Children)
            {
                var task = child.LoadAsync<T>(path);
                if (task != null) return task;
            }
            return null;
        }

        public Task<IEnumerable<T>> LoadAllAsync<T>(string path)
        {
            foreach (var child in Children)
            {
                var task = child.LoadAllAsync<T>(path);
                if (task != null) return task;
            }
            return null;
        }
    }
}
