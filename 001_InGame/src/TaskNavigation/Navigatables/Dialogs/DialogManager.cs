using System.Threading;
using UnityEngine;

namespace TaskNavigation.Navigatables.Dialogs
{
    /// <summary>
    /// Makes the dialog groups of a scene.
    /// </summary>
    public class DialogManager
    {
        /// <summary>
        /// A group whose dialogs go under <paramref name="upperParent"/> and whose background goes
        /// under <paramref name="lowerParent"/>; its dialogs close when <paramref name="ct"/> is cancelled.
        /// </summary>
        public DialogGroup Create(GameObject upperParent, GameObject lowerParent, CancellationToken ct = default(CancellationToken))
        {
            return new DialogGroup(upperParent, lowerParent, ct);
        }
    }
}
