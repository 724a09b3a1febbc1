using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace WelneLio
{
    public static class CanvasGroupExtensions
    {
        /// <summary>
        /// Moves the group's alpha from its current value to the given one over the given seconds
        /// of engine time. Zero seconds sets it at once. Destroying the group cancels the fade.
        /// </summary>
        public static Task FadeAsync(this CanvasGroup canvasGroup, float alpha, float seconds, CancellationToken? ct = null)
        {
            if (seconds <= 0f)
            {
                canvasGroup.alpha = alpha;
                return Task.CompletedTask;
            }
            return TaskHelper.StartCoroutine(FadeIterator(canvasGroup, alpha, seconds), ct ?? CancellationToken.None, canvasGroup.gameObject);
        }

        private static IEnumerator FadeIterator(CanvasGroup canvasGroup, float alpha, float seconds)
        {
            var from = canvasGroup.alpha;
            var elapsed = 0f;
            while (elapsed < seconds)
            {
                yield return null;
                elapsed += Time.deltaTime;
                canvasGroup.alpha = Mathf.Lerp(from, alpha, elapsed / seconds);
            }
        }
    }
}
