using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrateVo.Drama.ViewModels;
using WelneLio.Audio;

namespace BrateVo.Drama.Player
{
    /// <summary>
    /// Plays a drama on a scene: each page puts its actor and text on the stage and waits until the reader
    /// goes on.
    /// </summary>
    public class DramaPlayer
    {
        readonly ElementStateManager _stateManager;

        public Scene Scene { get; }

        /// <summary>Where the player waits for the reader between pages.</summary>
        public DramaWaiting Waiting { get; } = new DramaWaiting();

        public DramaPlayer(Scene scene, AudioPlayer audioPlayer, ElementStateManager stateManager)
        {
            Scene = scene;
            _stateManager = stateManager;
        }

        /// <summary>
        /// Plays the pages in order; cancelling the token ends the drama where it stands.
        /// </summary>
        public async Task PlayAsync(Drama drama, CancellationToken ct)
        {
            try
            {
                foreach (var page in drama.Pages)
                {
                    ct.ThrowIfCancellationRequested();
                    Scene.Clear();
                    if (!string.IsNullOrEmpty(page.Actor))
                    {
                        var actor = new Element(ElementKind.Actor, page.Actor, null, page.Face);
                        Scene.Add(actor);
                        _stateManager.Apply(actor);
                    }
                    Scene.Add(new Element(ElementKind.Text, page.Actor, page.Text, null));
                    await Waiting.WaitAsync(Enumerable.Empty<Element>(), ct);
                }
            }
            finally
            {
                Scene.Clear();
            }
        }
    }

    /// <summary>
    /// The wait between pages: a handler the view sets decides when the reader goes on, and with which of the
    /// offered elements when there is a choice. Without a handler the drama goes straight on.
    /// </summary>
    public class DramaWaiting
    {
        Func<IEnumerable<Element>, CancellationToken, Task<Element>> _handler;

        /// <summary>
        /// Sets the handler until the returned object is disposed.
        /// </summary>
        public IDisposable SetHandler(Func<IEnumerable<Element>, CancellationToken, Task<Element>> handler)
        {
            _handler = handler;
            return System.Reactive.Disposables.Disposable.Create(() =>
            {
                if (_handler == handler)
                {
                    _handler = null;
                }
            });
        }

        public Task<Element> WaitAsync(IEnumerable<Element> choices, CancellationToken ct)
        {
            return _handler == null ? Task.FromResult<Element>(null) : _handler(choices, ct);
        }
    }
}
