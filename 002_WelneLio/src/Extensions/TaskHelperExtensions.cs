using System.Collections;
using System.Threading.Tasks;
using UnityEngine;

namespace WelneLio
{
    public static class TaskHelperExtensions
    {
        /// <summary>
        /// The iterator as a task, run by TaskHelper.
        /// </summary>
        public static Task StartCoroutine(this IEnumerator iterator) => TaskHelper.StartCoroutine(iterator);

        /// <summary>
        /// Completes after the given seconds of engine time, as TaskHelper.Delay with this owner.
        /// </summary>
        public static Task Delay(this Component owner, float seconds) => TaskHelper.Delay(seconds, owner);
    }
}
