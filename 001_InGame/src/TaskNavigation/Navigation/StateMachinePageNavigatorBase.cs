using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TaskNavigation.Behaviours;

namespace TaskNavigation.Navigation
{
    /// <summary>
    /// A navigator whose states show pages. It runs the first state registered (the navigators
    /// register one each). A state shows its page, waits for the first of the page's ways out
    /// (<see cref="Transition"/>) and gives the key of the next place, with which the navigator ends.
    /// </summary>
    public abstract class StateMachinePageNavigatorBase
    {
        Func<CancellationToken, Task<TransitionKey>> _entryState;

        internal GroupNavigator Host { get; set; }

        /// <summary>
        /// The page shown now; null between pages.
        /// </summary>
        internal PageViewBase CurrentPage { get; private set; }

        /// <summary>
        /// Registers the states with <see cref="AddState"/>.
        /// </summary>
        protected abstract void Initialize();

        /// <summary>
        /// Ways out shared by every page of the navigator, added to each page's own; null for none.
        /// </summary>
        protected virtual Transition GetCommonTransition(object dataContext, StateMachinePageNavigatorBase pageNavigator)
        {
            return null;
        }

        protected void AddState(int id, Func<CancellationToken, Task<TransitionKey>> run)
        {
            if (_entryState == null) _entryState = run;
        }

        /// <summary>
        /// Runs the navigator from its first state and gives the key it leaves with.
        /// </summary>
        internal Task<TransitionKey> NavigateAsync(CancellationToken ct)
        {
            if (_entryState == null) Initialize();
            return _entryState(ct);
        }

        /// <summary>
        /// Shows a <typeparamref name="TPage"/> with the view model, waits for the first of its ways
        /// out and gives that one's key. Leaving cancels the page's navigation token and the other
        /// ways out, and hides the page (or destroys it when it is not to be reused).
        /// </summary>
        protected async Task<TransitionKey> RunAsync<TPage>(object dataContext, Func<TPage, Transition> transition, CancellationToken ct)
            where TPage : PageViewBase
        {
            ct.ThrowIfCancellationRequested();
            var page = Host.Pages.Show<TPage>();
            using (var visit = CancellationTokenSource.CreateLinkedTokenSource(ct))
            {
                page.Enter(Host.Scene, visit.Token);
                CurrentPage = page;
                try
                {
                    page.DataContext = dataContext;
                    page.RunLoaded();

                    var items = new List<Transition.TransitionItem>(transition(page));
                    var common = GetCommonTransition(dataContext, this);
                    if (common != null) items.AddRange(common);

                    return await FirstAsync(items, visit.Token);
                }
                finally
                {
                    visit.Cancel();
                    CurrentPage = null;
                    Host.Pages.Hide(page);
                }
            }
        }

        /// <summary>
        /// The key of the first way out to complete. A way out that is cancelled on its own drops
        /// out of the race; a fault ends it with that fault.
        /// </summary>
        static async Task<TransitionKey> FirstAsync(IEnumerable<Transition.TransitionItem> items, CancellationToken ct)
        {
            var pending = items.Select(x => x.RunAsync(ct)).ToList();
            var cancelled = new TaskCompletionSource<bool>();
            using (ct.Register(() => cancelled.TrySetResult(true)))
            {
                while (true)
                {
                    var done = await Task.WhenAny(pending.Cast<Task>().Append(cancelled.Task));
                    ct.ThrowIfCancellationRequested();
                    if (done.IsCanceled)
                    {
                        pending.Remove((Task<TransitionKey>)done);
                        continue;
                    }
                    return await (Task<TransitionKey>)done;
                }
            }
        }
    }
}
