using System;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using TaskNavigation.Behaviours;
using UnityEngine;
using WelneLio.UI.Controls;

namespace TaskNavigation.Navigatables.Dialogs
{
    /// <summary>
    /// A dialog view, shown by a <see cref="DialogGroup"/> for its view model. It lives until it is
    /// closed, or until the navigation that showed it is cancelled (its page left); then it is
    /// destroyed and the group's ShowAsync completes.
    /// </summary>
    public abstract class DialogBase : CommonView, IComposite
    {
        [SerializeField]
        Animator _animator = null;

        [SerializeField]
        CanvasGroup _foregroundCanvasGroup = null;

        readonly Subject<Unit> _closing = new Subject<Unit>();
        readonly TaskCompletionSource<object> _closed = new TaskCompletionSource<object>();
        CancellationTokenSource _navigation = new CancellationTokenSource();
        CancellationTokenRegistration _cancelRegistration;
        DialogGroup _group;
        bool _isClosed;

        public Animator Animator => _animator;

        public CanvasGroup ForegroundCanvasGroup => _foregroundCanvasGroup;

        /// <summary>
        /// The scene the dialog is shown in.
        /// </summary>
        public MainSceneBase MainSceneBase => GetComponentInParent<MainSceneBase>();

        /// <summary>
        /// Publishes once when the dialog closes, before it goes away.
        /// </summary>
        public IObservable<Unit> Closing => _closing;

        /// <summary>
        /// Cancelled when the dialog closes or the navigation that showed it is cancelled.
        /// </summary>
        public CancellationToken NavigationToken => _navigation.Token;

        /// <summary>
        /// The group that shows this dialog; the dialogs it shows go in the same group.
        /// </summary>
        public DialogGroup GetDialogGroup()
        {
            return _group;
        }

        /// <summary>
        /// Work done when the dialog opens (after its view model is set), such as a help shown
        /// over it.
        /// </summary>
        protected virtual Task StartAsync(CancellationToken ct)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Closes without a result: the group's ShowAsync gives default.
        /// </summary>
        public void Close()
        {
            CloseWith(null);
        }

        private protected void CloseWith(object result)
        {
            End(result, false, true);
        }

        internal Task<object> Closed => _closed.Task;

        /// <summary>
        /// Ties the dialog to the navigation that shows it: when <paramref name="ct"/> is cancelled
        /// the dialog is destroyed and <see cref="Closed"/> is cancelled.
        /// </summary>
        internal void Open(DialogGroup group, CancellationToken ct)
        {
            _group = group;
            _navigation = CancellationTokenSource.CreateLinkedTokenSource(ct);
            this.SetDataBagValue(_navigation.Token);
            _cancelRegistration = ct.Register(() => End(null, true, true));
        }

        internal Task StartDialogAsync()
        {
            return StartAsync(NavigationToken);
        }

        protected override void OnDestroyInternal()
        {
            // Destroyed from outside (its parent went away): it counts as closed without a result.
            End(null, false, false);
            base.OnDestroyInternal();
        }

        void End(object result, bool canceled, bool destroy)
        {
            if (_isClosed) return;
            _isClosed = true;

            _cancelRegistration.Dispose();
            _closing.OnNext(Unit.Default);
            _closing.OnCompleted();
            _navigation.Cancel();
            if (canceled) _closed.TrySetCanceled();
            else _closed.TrySetResult(result);
            if (destroy && this != null) Destroy(gameObject);
        }
    }
}
