/*
 * Drives a GroupNavigator over two routes, A and B, each built as a NavTestNavigator around one
 * test page. The tests check how it follows the keys pages return, keeps or rebuilds pages, races
 * a common transition, reacts to cancellation and fails on a key with no route. Start must run
 * first in every test: it resets the engine, builds the scene and registers the route factories,
 * which also record each group model they receive. A test completes the current page's Next source
 * to choose the next route, then pumps frames until the navigator shows the expected page.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TaskNavigation.Navigation;
using UnityEngine;
using Xunit;

namespace DotRike.Tests.Navigation
{
    public class NavigatorTests
    {
        GroupNavigator _navigator;
        /// <summary>
        /// Every group model passed to a route factory, in call order.
        /// </summary>
        readonly List<object> _groupModels = new List<object>();

        /// <summary>
        /// A fresh engine (its context current on the test's thread, so continuations run in frames)
        /// with the scene "Main", its "Page" parent and routes A and B; a common transition is given
        /// to A's navigator.
        /// </summary>
        void Start(Transition common = null)
        {
            // Reset comes before any GameObject is made, so the objects below belong to the fresh
            // engine.
            Engine.Reset();
            var main = new GameObject("Main");
            var scene = main.AddComponent<NavTestScene>();
            var pages = new GameObject("Page");
            pages.transform.SetParent(main.transform, false);
            _navigator = new GroupNavigator(scene, pages.transform);
            // The factory gets the key's model, records it and casts it to string for the
            // navigator; only route A gets the common transition.
            _navigator.AddRoute("A", m => { _groupModels.Add(m); return new NavTestNavigator<NavTestPageA>((string)m, common); });
            _navigator.AddRoute("B", m => { _groupModels.Add(m); return new NavTestNavigator<NavTestPageB>((string)m); });
        }

        T WaitForPage<T>() where T : NavTestPage
        {
            // Fails the test unless Engine.RunUntil sees a T page before its limit of 10.
            Assert.True(Engine.RunUntil(() => _navigator.CurrentPage is T, 10));
            return (T)_navigator.CurrentPage;
        }

        [Fact]
        public void FollowsTheKeysThePagesReturn_AndStopsWhenNoneIsLeft()
        {
            Start();
            // The run stays incomplete while pages keep answering; it is only checked for
            // completion at the end.
            var run = _navigator.RunAsync(new TransitionKey("A", "first"), CancellationToken.None);

            var a = WaitForPage<NavTestPageA>();
            // The start key's model "first" becomes page A's data context unchanged.
            Assert.Equal("first", a.DataContext);
            Assert.Same(a.MainScene, UnityEngine.Object.FindObjectOfType<NavTestScene>());
            // NavTestNavigator maps "B" to TransitionKey("B", "B model"), so the next page's data
            // context is "B model".
            a.Next.SetResult("B");

            var b = WaitForPage<NavTestPageB>();
            Assert.Equal("B model", b.DataContext);
            Assert.True(a.NavigationToken.IsCancellationRequested);
            // Unity's overloaded == makes a destroyed object equal null though the reference is
            // still held; page A implements INonrecyclablePage.
            Assert.True(a == null, "the non-recyclable page is destroyed when left");

            // A null answer maps to a null key, so no route follows and the run ends successfully
            // with no current page.
            b.Next.SetResult(null);
            Assert.True(Engine.RunUntil(() => run.IsCompleted, 10));
            Assert.True(run.IsCompletedSuccessfully);
            Assert.Null(_navigator.CurrentPage);
            // Each factory ran once, once per group entered: A with "first", B with "B model".
            Assert.Equal(new object[] { "first", "B model" }, _groupModels);
        }

        [Fact]
        public void KeepsARecyclablePageWithinItsGroup_AndMakesANonRecyclableOneAnew()
        {
            Start();
            var run = _navigator.RunAsync(new TransitionKey("B"), CancellationToken.None);

            var b1 = WaitForPage<NavTestPageB>();
            // AwaitNext replaces Next on every visit, so b2.Next below is a fresh source.
            b1.Next.SetResult("B");
            Engine.Frame();
            var b2 = WaitForPage<NavTestPageB>();
            // NavTestPageB is not INonrecyclablePage, so the same instance is reused, still active
            // and with an uncancelled token.
            Assert.Same(b1, b2);
            Assert.True(b2.gameObject.activeSelf);
            Assert.False(b2.NavigationToken.IsCancellationRequested);

            b2.Next.SetResult("A");
            var a1 = WaitForPage<NavTestPageA>();
            // Moving to group A destroys the B page that was kept.
            Assert.True(b1 == null, "another group drops the kept pages");
            a1.Next.SetResult("A");
            Engine.Frame();
            var a2 = WaitForPage<NavTestPageA>();
            // A is non-recyclable, so even the same route makes a new page.
            Assert.NotSame(a1, a2);
            a2.Next.SetResult("B");
            // b1 was destroyed when leaving B, so B's page is built anew.
            Assert.NotSame(b1, WaitForPage<NavTestPageB>());
        }

        [Fact]
        public void TheCommonTransitionCompetesWithThePagesOwn()
        {
            var leave = new TaskCompletionSource<bool>();
            // The item waits on leave's task and maps any result to key B.
            var common = new Transition { Transition.Item(ct => leave.Task, _ => new TransitionKey("B")) };
            Start(common);
            var run = _navigator.RunAsync(new TransitionKey("A"), CancellationToken.None);

            var a = WaitForPage<NavTestPageA>();
            // A's Next is never completed, so only the common transition can lead to B.
            leave.SetResult(true);

            WaitForPage<NavTestPageB>();
        }

        [Fact]
        public void CancellingTheNavigationLeavesThePage()
        {
            Start();
            var cts = new CancellationTokenSource();
            var run = _navigator.RunAsync(new TransitionKey("A"), cts.Token);
            var a = WaitForPage<NavTestPageA>();

            // Cancelling the outer token cancels the run and the page's NavigationToken, and
            // destroys page A.
            cts.Cancel();

            Assert.True(Engine.RunUntil(() => run.IsCompleted, 10));
            Assert.True(run.IsCanceled);
            Assert.True(a.NavigationToken.IsCancellationRequested);
            Assert.True(a == null);
        }

        [Fact]
        public void AKeyWithoutARouteFailsTheNavigation()
        {
            Start();
            var run = _navigator.RunAsync(new TransitionKey("A"), CancellationToken.None);
            // "Nowhere" becomes TransitionKey("Nowhere", "Nowhere model"), for which no route was
            // added.
            WaitForPage<NavTestPageA>().Next.SetResult("Nowhere");

            Assert.True(Engine.RunUntil(() => run.IsCompleted, 10));
            // Task.Exception is an AggregateException, so the route error is its inner exception.
            Assert.IsType<InvalidOperationException>(run.Exception.InnerException);
        }
    }
}
