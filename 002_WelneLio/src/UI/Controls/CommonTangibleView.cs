using UnityEngine.EventSystems;

namespace WelneLio.UI.Controls
{
    /// <summary>
    /// A view that takes pointer input: a click on it raises Click.
    /// </summary>
    public class CommonTangibleView : CommonView, IPointerClickHandler
    {
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            _Click.OnNext(this);
        }
    }
}
