using TaskNavigation.Navigation;
using WelneLio.UI.Controls;

namespace TaskNavigation.Behaviours
{
    /// <summary>
    /// The root view of a scene: it carries the scene's data bag, which pages and dialogs under it
    /// read, and runs the page navigation through its <see cref="GroupNavigator"/>.
    /// </summary>
    public abstract class MainSceneBase : CommonView, IComposite
    {
        /// <summary>
        /// Set by the scene when it starts its navigation.
        /// </summary>
        public GroupNavigator GroupNavigator { get; protected set; }
    }
}
