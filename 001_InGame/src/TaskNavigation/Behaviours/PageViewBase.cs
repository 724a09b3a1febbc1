using System.Collections;
using System.Threading;
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.UI.Controls;

namespace TaskNavigation.Behaviours
{
    /// <summary>
    /// A page: the view a navigator shows for one of its states. The navigator sets its view model
    /// and its navigation token, which is cancelled when the navigation leaves the page.
    /// </summary>
    public abstract class PageViewBase : CommonView, IComposite
    {
        /// <summary>
        /// Cancelled when the navigation leaves the page.
        /// </summary>
        public CancellationToken NavigationToken { get; private set; }

        internal MainSceneBase Scene { get; private set; }

        /// <summary>
        /// Runs once each time the page has been shown, after its first frame (dialogs to show on
        /// arrival and the like). It stops when the navigation leaves the page.
        /// </summary>
        protected virtual IEnumerator LoadedIterator
        {
            get { yield break; }
        }

        internal void Enter(MainSceneBase scene, CancellationToken navigationToken)
        {
            Scene = scene;
            NavigationToken = navigationToken;
            this.SetDataBagValue(navigationToken);
        }

        internal void RunLoaded()
        {
            TaskHelper.StartCoroutine(LoadedAfterFirstFrame(), NavigationToken, gameObject).FireAndForget();
        }

        IEnumerator LoadedAfterFirstFrame()
        {
            yield return null;
            yield return LoadedIterator;
        }
    }

    /// <summary>
    /// A page of the scene <typeparamref name="TScene"/>.
    /// </summary>
    public abstract class PageViewBase<TScene> : PageViewBase
        where TScene : MainSceneBase
    {
        public TScene MainScene => (TScene)Scene;
    }
}
