using UnityEngine;

namespace BrateVo.Drama.Views.Unity
{
    /// <summary>
    /// The states an element's view can show, such as an actor's faces.
    /// </summary>
    public class ElementStateGroup : MonoBehaviour
    {
        public void ChangeState(string state)
        {
            OnStateChanged(state);
        }

        protected virtual void OnStateChanged(string state)
        {
        }
    }
}
