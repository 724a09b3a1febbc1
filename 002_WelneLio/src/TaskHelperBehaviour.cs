using System;
using System.Reactive;
using System.Reactive.Subjects;
using UnityEngine;

namespace WelneLio
{
    /// <summary>
    /// Hidden host that runs the coroutines of TaskHelper. It lives across scenes and tells when
    /// it is destroyed, which ends every coroutine it ran.
    /// </summary>
    public class TaskHelperBehaviour : SingletonBehaviour<TaskHelperBehaviour>
    {
        private readonly Subject<Unit> _destroyed = new Subject<Unit>();

        public IObservable<Unit> Destroyed => _destroyed;

        /// <summary>
        /// The live host, made on first need.
        /// </summary>
        internal static TaskHelperBehaviour GetOrCreate()
        {
            if (Instance != null) return Instance;

            var go = new GameObject(nameof(TaskHelperBehaviour));
            DontDestroyOnLoad(go);
            return go.AddComponent<TaskHelperBehaviour>();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _destroyed.OnNext(Unit.Default);
            _destroyed.OnCompleted();
        }
    }
}
