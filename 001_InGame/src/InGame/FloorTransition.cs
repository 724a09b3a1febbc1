/*
 * Drives the screen shown between floors. The constructor creates the FloorTransition prefab under
 * the given parent, hides it, and keeps the scene mask and the best-lap seconds. FadeInAsync shows
 * the screen and runs the view's fade-in coroutine as a Task, and FadeOutAsync runs its fade-out.
 * Dispose destroys the created object.
 */
using System;
using System.Threading.Tasks;
using WelneLio;
using UnityEngine;
using UnityEngine.UI;

namespace InGame
{
    public class FloorTransition : IDisposable
    {
        private GameObject _gameObject;
        private FloorTransitionView _view;
        private Image _sceneTransitionMask;
        private int[] _bestLapRecords;

        public FloorTransition(GameObject parent, Image sceneTransitionMask, int[] bestLapRecords)
        {
            _gameObject = UnityUtils.CreateUIView("Prefabs/UI/FloorTransition", parent);
            _view = _gameObject.GetComponent<FloorTransitionView>();
            _gameObject.SetActive(false);

            _sceneTransitionMask = sceneTransitionMask;
            _bestLapRecords = bestLapRecords;
        }

        public void Dispose()
        {
            UnityEngine.Object.Destroy(_gameObject);
        }

        public Task FadeInAsync(string floorName, int floorNumber, int floorCount, TimeSpan? elapsedTime, bool isReplayRecording)
        {
            _gameObject.SetActive(true);
            int? bestSeconds = null;
            if (isReplayRecording && _bestLapRecords != null)
            {
                // Best times are indexed from floor 2: floor 2 reads index 0 and floor 3 reads
                // index 1. Floor 1, floors past the end of the array and runs that are not
                // recording get no best time.
                int index = floorNumber - 2;
                if (index >= 0)
                {
                    if (index < _bestLapRecords.Length)
                    {
                        bestSeconds = _bestLapRecords[index];
                    }
                    else
                    {
                        // Floors past the end of the records have no best time.
                        bestSeconds = null;
                    }
                }
            }
            // Elapsed time is passed only while recording and never on floor 1; otherwise the view
            // hides the time group.
            return TaskHelper.StartCoroutine(
                _view.FadeIn(floorName, floorNumber, floorCount, (floorNumber == 1 || isReplayRecording == false) ? null : elapsedTime, bestSeconds, _sceneTransitionMask), null);
        }

        public Task FadeOutAsync()
        {
            return TaskHelper.StartCoroutine(_view.FadeOut(), null);
        }
    }
}
