using UnityEngine;
using UnityEngine.UI;
using WelneLio.Resource;

namespace BrateVo.Drama.Views.Unity
{
    /// <summary>
    /// Makes the views of a drama's elements: a text for the text box, an image with its faces for an actor.
    /// </summary>
    public class ElementViewSource : MonoBehaviour, IElementViewFactory
    {
        public IResourceProvider ResourceProvider { get; set; }

        public GameObject Create(Element element, Transform parent)
        {
            var view = new GameObject(element.Kind == ElementKind.Text ? "DramaText" : element.Name);
            view.transform.SetParent(parent, false);
            switch (element.Kind)
            {
                case ElementKind.Text:
                    view.AddComponent<Text>().text = element.Text;
                    break;
                case ElementKind.Actor:
                    view.AddComponent<Image>();
                    view.AddComponent<SpriteElementStateGroup>();
                    break;
            }
            return view;
        }
    }
}
