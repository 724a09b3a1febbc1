using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TaskNavigation.Navigation
{
    /// <summary>
    /// The ways out of a page: each item waits for something the page reports and turns its value
    /// into the key of the next place. The navigator starts every item and follows the first one
    /// that completes.
    /// </summary>
    public class Transition : IEnumerable<Transition.TransitionItem>
    {
        readonly List<TransitionItem> _items = new List<TransitionItem>();

        public void Add(TransitionItem item)
        {
            _items.Add(item);
        }

        public static TransitionItem Item<T>(Func<CancellationToken, Task<T>> awaiter, Func<T, TransitionKey> select)
        {
            return new TransitionItem(async ct => select(await awaiter(ct)));
        }

        public static TransitionItem Item(Func<CancellationToken, Task> awaiter, Func<TransitionKey> select)
        {
            return new TransitionItem(async ct =>
            {
                await awaiter(ct);
                return select();
            });
        }

        public IEnumerator<TransitionItem> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// One way out: started with the token of the page visit, it gives the key to follow.
        /// </summary>
        public class TransitionItem
        {
            readonly Func<CancellationToken, Task<TransitionKey>> _run;

            internal TransitionItem(Func<CancellationToken, Task<TransitionKey>> run)
            {
                _run = run;
            }

            internal Task<TransitionKey> RunAsync(CancellationToken ct) => _run(ct);
        }
    }
}
