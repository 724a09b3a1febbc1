/*
 * Mirrors a drama scene as Unity objects under this transform. Setting Scene subscribes to the
 * scene's element events and builds a view for each element already on it; each later add or
 * remove then creates or destroys the matching child object. Other code searches the list of
 * ElementView pairs by element reference to reach an element's object.
 */
using System.Collections.Generic;
using UnityEngine;
using WelneLio.Resource;

namespace BrateVo.Drama.Views.Unity
{
    /// <summary>
    /// Shows a drama scene: a view for each element on the stage, made by the element view factory.
    /// </summary>
    public class SceneView : MonoBehaviour
    {
        readonly List<ElementView> _elementViews = new List<ElementView>();
        Scene _scene;

        public IElementViewFactory ElementViewFactory { get; set; }

        public IResourceProvider ResourceProvider { get; set; }

        public IEnumerable<ElementView> ElementViews => _elementViews;

        public Scene Scene
        {
            get { return _scene; }
            set
            {
                // Detaching first removes the old scene's handlers and then destroys the views of
                // its elements, so a replaced scene leaves no objects behind.
                if (_scene != null)
                {
                    _scene.ElementAdded -= OnElementAdded;
                    _scene.ElementRemoved -= OnElementRemoved;
                    foreach (var element in _scene.Elements)
                    {
                        OnElementRemoved(element);
                    }
                }
                _scene = value;
                if (_scene != null)
                {
                    _scene.ElementAdded += OnElementAdded;
                    _scene.ElementRemoved += OnElementRemoved;
                    // Elements already present when the scene is assigned get views here, because
                    // no ElementAdded will come for them.
                    foreach (var element in _scene.Elements)
                    {
                        OnElementAdded(element);
                    }
                }
            }
        }

        void OnElementAdded(Element element)
        {
            var view = ElementViewFactory.Create(element, transform);
            _elementViews.Add(new ElementView(element, view));
        }

        void OnElementRemoved(Element element)
        {
            // Views are matched by reference to the same Element instance, and an element that has
            // no view, or is removed twice, is ignored.
            var view = _elementViews.Find(e => e.Element == element);
            if (view == null)
            {
                return;
            }
            _elementViews.Remove(view);
            Destroy(view.GameObject);
        }

        void OnDestroy()
        {
            // Going through the setter unhooks the scene's events, so a destroyed view receives
            // none.
            Scene = null;
        }
    }

    /// <summary>
    /// An element on the stage and the object that shows it.
    /// </summary>
    public class ElementView
    {
        public Element Element { get; }
        public GameObject GameObject { get; }

        public ElementView(Element element, GameObject gameObject)
        {
            Element = element;
            GameObject = gameObject;
        }
    }

    public interface IElementViewFactory
    {
        GameObject Create(Element element, Transform parent);
    }
}
