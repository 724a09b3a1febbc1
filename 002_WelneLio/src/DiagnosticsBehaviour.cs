using System.Threading.Tasks;
using UnityEngine;

namespace WelneLio
{
    /// <summary>
    /// Debug aid for test scenes: while enabled, task faults that nobody observed are logged.
    /// </summary>
    public class DiagnosticsBehaviour : MonoBehaviour
    {
        private void OnEnable()
        {
            TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
        }

        private void OnDisable()
        {
            TaskScheduler.UnobservedTaskException -= OnUnobservedTaskException;
        }

        private static void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            Debug.LogException(e.Exception);
        }
    }
}
