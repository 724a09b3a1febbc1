using System.Collections;
using System.Threading.Tasks;

namespace WelneLio
{
    public static class CoroutineExtensions
    {
        /// <summary>
        /// The iterator as a task, run by TaskHelper.
        /// </summary>
        public static Task StartCoroutine(this IEnumerator iterator) => TaskHelper.StartCoroutine(iterator);
    }
}
