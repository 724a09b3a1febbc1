/*
 * These tests open dialogs through a DialogGroup created over two panel objects and tied to a page
 * cancellation token. They step the engine's frames until the task from ShowAsync completes. Each
 * test calls Start first to reset the engine and build a fresh group. The tests check the close
 * result, the default result, cancellation when the page token is cancelled, and failure for a
 * model with no view.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace DotRike.Tests.Navigation
{
    public class DialogGroupTests
    {
        GameObject _upper;
        GameObject _lower;
        readonly CancellationTokenSource _page = new CancellationTokenSource();
        DialogGroup _group;

        /// <summary>
        /// A fresh engine (its context current on the test's thread) and a group over two panels,
        /// closed with the page token.
        /// </summary>
        void Start()
        {
            Engine.Reset();
            _upper = new GameObject("UpperPanel");
            _lower = new GameObject("LowerPanel");
            // Cancelling _page's token is what closes every dialog in this group.
            _group = new DialogManager().Create(_upper, _lower, _page.Token);
        }

        NavTestResultDialog OpenDialog()
        {
            // One frame is run so that the view for the shown model is created before it is looked
            // up.
            Engine.Frame();
            var dialog = Object.FindObjectOfType<NavTestResultDialog>();
            Assert.NotNull(dialog);
            // The dialog is expected under the upper panel, not the lower one.
            Assert.Same(_upper.transform, dialog.transform.parent);
            return dialog;
        }

        [Fact]
        public void ShowAsync_GivesTheResultTheDialogClosesWith()
        {
            Start();
            var model = new NavTestDialogModel();
            var shown = _group.ShowAsync<int>(model);
            var dialog = OpenDialog();
            Assert.Same(model, dialog.DataContext);

            dialog.Close(5);

            Assert.True(Engine.RunUntil(() => shown.IsCompleted, 5));
            Assert.Equal(5, shown.Result);
            // Unity's overloaded == reports a destroyed object as equal to null, while the C#
            // reference stays usable for the check below.
            Assert.True(dialog == null, "a closed dialog is destroyed");
            Assert.True(dialog.NavigationToken.IsCancellationRequested);
        }

        [Fact]
        public void ShowAsync_GivesDefaultWhenClosedWithoutAResult_OrWithOneOfAnotherType()
        {
            Start();
            var shown = _group.ShowAsync<int>(new NavTestDialogModel());
            OpenDialog().Close();
            Assert.True(Engine.RunUntil(() => shown.IsCompleted, 5));
            // Closing without a value gives default(int), which is 0.
            Assert.Equal(0, shown.Result);

            var asBool = _group.ShowAsync(new NavTestDialogModel());
            OpenDialog().Close(1);
            Assert.True(Engine.RunUntil(() => asBool.IsCompleted, 5));
            // The non-generic ShowAsync is read as a bool result, so closing with the int 1 gives
            // false rather than a cast error.
            Assert.False(asBool.Result);
        }

        [Fact]
        public void LeavingThePageClosesItsDialogs()
        {
            Start();
            var shown = _group.ShowAsync<int>(new NavTestDialogModel());
            var dialog = OpenDialog();
            var closing = 0;
            dialog.Closing.Subscribe(_ => closing++);

            _page.Cancel();

            // Cancellation ends the task as canceled rather than with a result, and the Closing
            // event fires exactly once.
            Assert.True(Engine.RunUntil(() => shown.IsCompleted, 5));
            Assert.True(shown.IsCanceled);
            Assert.Equal(1, closing);
            Assert.True(dialog == null);
        }

        [Fact]
        public void AModelWithoutAMarkedViewFailsTheShow()
        {
            Start();
            var shown = _group.ShowAsync<int>(new object());

            // The task is checked for a fault right after the call, with no frame run, so the
            // missing view must fail at once.
            Assert.True(shown.IsFaulted);
            Assert.IsType<InvalidOperationException>(shown.Exception.InnerException);
        }
    }
}
