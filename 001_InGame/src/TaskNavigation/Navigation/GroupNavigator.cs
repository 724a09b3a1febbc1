using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TaskNavigation.Behaviours;
using UnityEngine;
using WelneLio.UI.Controls;
using Object = UnityEngine.Object;

namespace TaskNavigation.Navigation
{
    /// <summary>
    /// The root of a scene's navigation: it runs one group navigator after another. Each route
    /// name makes the navigator for a key, from the key's group model (null when the key has none);
    /// the key a navigator leaves with chooses the next route. It ends when a navigator leaves
    /// with no key, and is cancelled with its token. Pages are made under the page parent from
    /// the prefab named after their class.
    /// </summary>
    public class GroupNavigator
    {
        readonly Dictionary<string, Func<object, StateMachinePageNavigatorBase>> _routes = new Dictionary<string, Func<object, StateMachinePageNavigatorBase>>();

        internal MainSceneBase Scene { get; }

        internal PageCache Pages { get; }

        StateMachinePageNavigatorBase CurrentNavigator { get; set; }

        /// <summary>
        /// The page shown now; null between pages.
        /// </summary>
        public PageViewBase CurrentPage => CurrentNavigator?.CurrentPage;

        public GroupNavigator(MainSceneBase scene, Transform pageParent)
        {
            Scene = scene;
            Pages = new PageCache(pageParent);
        }

        public void AddRoute(string name, Func<object, StateMachinePageNavigatorBase> createNavigator)
        {
            _routes.Add(name, createNavigator);
        }

        public async Task RunAsync(TransitionKey first, CancellationToken ct)
        {
            for (var key = first; key != null;)
            {
                ct.ThrowIfCancellationRequested();
                if (!_routes.TryGetValue(key.Name, out var createNavigator))
                {
                    throw new InvalidOperationException("No route is registered for " + key.Name + ".");
                }

                var name = key.Name;
                var navigator = createNavigator(key.GroupModel);
                navigator.Host = this;
                CurrentNavigator = navigator;
                try
                {
                    key = await navigator.NavigateAsync(ct);
                }
                finally
                {
                    CurrentNavigator = null;
                }

                // A group entered again (a page sending to its own group) keeps its reusable pages;
                // another group starts from fresh ones, since a page's ways out may be one-shot.
                if (key == null || key.Name != name)
                {
                    Pages.Clear();
                }
            }
        }

        /// <summary>
        /// Keeps the reusable pages between visits of one group, hidden.
        /// </summary>
        internal class PageCache
        {
            readonly Transform _parent;
            readonly Dictionary<Type, PageViewBase> _pages = new Dictionary<Type, PageViewBase>();

            public PageCache(Transform parent)
            {
                _parent = parent;
            }

            public TPage Show<TPage>()
                where TPage : PageViewBase
            {
                if (_pages.TryGetValue(typeof(TPage), out var kept) && kept != null)
                {
                    kept.transform.SetAsLastSibling();
                    kept.gameObject.SetActive(true);
                    return (TPage)kept;
                }

                var page = (TPage)CommonView.CreateView(typeof(TPage), _parent);
                if (!(page is INonrecyclablePage)) _pages[typeof(TPage)] = page;
                return page;
            }

            /// <summary>
            /// Destroys the kept pages.
            /// </summary>
            public void Clear()
            {
                foreach (var page in _pages.Values)
                {
                    if (page != null) Object.Destroy(page.gameObject);
                }
                _pages.Clear();
            }

            public void Hide(PageViewBase page)
            {
                if (page == null) return;
                if (page is INonrecyclablePage)
                {
                    Object.Destroy(page.gameObject);
                }
                else
                {
                    page.gameObject.SetActive(false);
                }
            }
        }
    }
}
