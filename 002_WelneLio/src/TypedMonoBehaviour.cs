using System.Reactive.Disposables;
using UnityEngine;

namespace WelneLio
{
    /// <summary>
    /// MonoBehaviour with a bag of subscriptions that is disposed when the object is destroyed.
    /// </summary>
    public class TypedMonoBehaviour : MonoBehaviour
    {
        public CompositeDisposable Disposables { get; } = new CompositeDisposable();

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDestroy()
        {
            Disposables.Dispose();
        }
    }
}
