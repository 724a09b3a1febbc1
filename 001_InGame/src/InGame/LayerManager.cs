using System.Collections.Generic;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// The named drawing layers of the dungeon scene ("Map Layer", "Minimap Layer", ...).
    /// </summary>
    public static class LayerManager
    {
        static readonly Dictionary<string, GameObject> _layers = new Dictionary<string, GameObject>();

        /// <summary>
        /// The layer of that name: one set here, else the scene's object of that name; null when there is none.
        /// </summary>
        public static GameObject GetLayer(string name)
        {
            if (_layers.TryGetValue(name, out var layer) && layer != null)
            {
                return layer;
            }
            layer = GameObject.Find(name);
            if (layer != null)
            {
                _layers[name] = layer;
            }
            return layer;
        }

        /// <summary>
        /// Makes an object the layer of its name.
        /// </summary>
        public static void SetLayer(GameObject layer)
        {
            _layers[layer.name] = layer;
        }
    }
}
