/*
 * Keeps the stage's elements in the order they were added and reports each change to subscribers:
 * Add appends and then raises ElementAdded, and Clear raises ElementRemoved once per element,
 * oldest first.
 */
using System;
using System.Collections.Generic;

namespace BrateVo.Drama
{
    /// <summary>
    /// The drama's stage: the elements shown now. Views follow it through its events.
    /// </summary>
    public class Scene
    {
        readonly List<Element> _elements = new List<Element>();

        public IReadOnlyList<Element> Elements => _elements;

        public event Action<Element> ElementAdded;
        public event Action<Element> ElementRemoved;

        public void Add(Element element)
        {
            _elements.Add(element);
            ElementAdded?.Invoke(element);
        }

        public void Clear()
        {
            // A copy is walked because removing from the list while enumerating it directly would
            // throw.
            foreach (var element in _elements.ToArray())
            {
                _elements.Remove(element);
                ElementRemoved?.Invoke(element);
            }
        }
    }
}
