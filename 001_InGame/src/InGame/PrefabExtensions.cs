using UnityEngine;

namespace InGame
{
    public static class PrefabExtensions
    {
        /// <summary>
        /// An instance of the prefab under the parent, keeping its own layout, as the component of the given type.
        /// </summary>
        public static T Create<T>(this GameObject prefab, GameObject parent) where T : Component
        {
            var obj = Object.Instantiate(prefab);
            obj.transform.SetParent(parent.transform, false);
            return obj.GetComponent<T>();
        }
    }
}
