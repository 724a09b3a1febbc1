using BrateVo.Drama.Views.Unity;

namespace BrateVo.Drama.ViewModels
{
    /// <summary>
    /// Carries the elements' states (an actor's face) to their views on the scene view.
    /// </summary>
    public class ElementStateManager
    {
        readonly SceneView _sceneView;

        public ElementStateManager(SceneView sceneView)
        {
            _sceneView = sceneView;
        }

        /// <summary>
        /// Shows the element's state on its view.
        /// </summary>
        public void Apply(Element element)
        {
            foreach (var view in _sceneView.ElementViews)
            {
                if (view.Element == element)
                {
                    var group = view.GameObject.GetComponent<ElementStateGroup>();
                    if (group != null && element.State != null)
                    {
                        group.ChangeState(element.State);
                    }
                }
            }
        }
    }
}
