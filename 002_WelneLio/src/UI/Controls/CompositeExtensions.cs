using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace WelneLio.UI.Controls
{
    /// <summary>
    /// Data bag access for view-tree nodes. A node's parents are the composites on its own
    /// GameObject and on the GameObjects above it, nearest first, so a value set on a page or on
    /// the scene root is found by every view below it.
    /// </summary>
    public static class CompositeExtensions
    {
        private static readonly ConditionalWeakTable<IComposite, DataBag> Bags = new ConditionalWeakTable<IComposite, DataBag>();

        /// <summary>
        /// The nearest value of type T, or default(T) when no node up the tree has one.
        /// </summary>
        public static T GetDataBagValue<T>(this IComposite x)
        {
            foreach (var node in SelfAndParents(x))
            {
                if (Bags.TryGetValue(node, out var bag) && bag.TryGetValue<T>(out var value)) return value;
            }
            return default(T);
        }

        /// <summary>
        /// The nearest value stored under the name, or default(T) when none is.
        /// </summary>
        public static T GetDataBagValue<T>(this IComposite x, string name)
        {
            foreach (var node in SelfAndParents(x))
            {
                if (Bags.TryGetValue(node, out var bag) && bag.TryGetValue<T>(name, out var value)) return value;
            }
            return default(T);
        }

        /// <summary>
        /// Stores the value in this node's own bag and returns that bag.
        /// </summary>
        public static DataBag SetDataBagValue<T>(this IComposite x, T value)
        {
            var bag = Bags.GetValue(x, _ => new DataBag());
            bag.SetValue(value);
            return bag;
        }

        public static DataBag SetDataBagValue<T>(this IComposite x, string name, T value)
        {
            var bag = Bags.GetValue(x, _ => new DataBag());
            bag.SetValue(name, value);
            return bag;
        }

        private static IEnumerable<IComposite> SelfAndParents(IComposite x)
        {
            yield return x;

            // A destroyed component has no tree left to search.
            if (!(x is Component component) || component == null) yield break;

            for (var t = component.transform; t != null; t = t.parent)
            {
                foreach (var c in t.GetComponents<Component>())
                {
                    if (c is IComposite node && !ReferenceEquals(node, x)) yield return node;
                }
            }
        }
    }
}
