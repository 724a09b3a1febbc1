using UnityEngine;

namespace BrateVo.DotRike.UI
{
    /// <summary>
    /// Base of the components that shape how a button is hit.
    /// </summary>
    public abstract class ButtonBase : MonoBehaviour
    {
    }
}
