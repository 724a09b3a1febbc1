using UnityEngine;

namespace WelneLio
{
    /// <summary>
    /// A behaviour of which one lives at a time. Instance is the live one, or null when there is
    /// none; it is not created on demand.
    /// </summary>
    public abstract class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
    {
        public static T Instance { get; private set; }

        protected virtual void Awake()
        {
            // A second one is not kept: the first stays the instance.
            if (Instance != null && Instance != this)
            {
                Destroy(this);
                return;
            }
            Instance = (T)this;
        }

        protected virtual void OnDestroy()
        {
            if (ReferenceEquals(Instance, this)) Instance = null;
        }
    }
}
