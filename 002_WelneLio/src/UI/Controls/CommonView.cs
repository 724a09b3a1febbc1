using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using WelneLio.ComponentModel;
using WelneLio.Timer;

namespace WelneLio.UI.Controls
{
    /// <summary>
    /// Base of the views. A view shows its DataContext (a view model): every change of it renews
    /// DataContextDisposables and is announced by DataContextChanged, and the model's
    /// PropertyChanged is passed on as SourcePropertyChangedEvent. Subclasses hook the life cycle
    /// through the *Internal methods instead of the engine messages. Every view is a node of the
    /// data-bag tree and may play sounds.
    /// </summary>
    public class CommonView : MonoBehaviour, IComposite, IAudioConsumer
    {
        private object _dataContext;
        private readonly Subject<object> _dataContextChanged = new Subject<object>();
        private readonly Subject<EventPattern<PropertyChangedEventArgs>> _sourcePropertyChanged = new Subject<EventPattern<PropertyChangedEventArgs>>();
        private readonly CancellationTokenSource _lifetime = new CancellationTokenSource();
        private TaskCompletionSource<object> _started;
        private bool _isStarted;

        public CommonView()
        {
            DataContextChanged = new ObservableEvent<object>(_dataContextChanged);
            SourcePropertyChangedEvent = new ObservableEvent<EventPattern<PropertyChangedEventArgs>>(_sourcePropertyChanged);
        }

        protected Subject<object> _Click = new Subject<object>();

        private ObservableEvent<object> _clickEvent;

        public ObservableEvent<object> Click => _clickEvent ??= new ObservableEvent<object>(_Click);

        /// <summary>
        /// Disposed when the view is destroyed.
        /// </summary>
        public CompositeDisposable Disposables { get; } = new CompositeDisposable();

        /// <summary>
        /// Disposed and renewed on every DataContext change, and disposed when the view is
        /// destroyed.
        /// </summary>
        public CompositeDisposable DataContextDisposables { get; private set; } = new CompositeDisposable();

        public object DataContext
        {
            get { return _dataContext; }
            set
            {
                if (ReferenceEquals(_dataContext, value)) return;

                DataContextDisposables.Dispose();
                DataContextDisposables = new CompositeDisposable();
                Unbind(_dataContext);

                _dataContext = value;

                Bind(value);
                OnDataContextChanged();
                _dataContextChanged.OnNext(value);
            }
        }

        public ObservableEvent<object> DataContextChanged { get; }

        /// <summary>
        /// Raises DataContextChanged again for the current DataContext.
        /// </summary>
        protected void AnnounceDataContext() => _dataContextChanged.OnNext(_dataContext);

        public ObservableEvent<EventPattern<PropertyChangedEventArgs>> SourcePropertyChangedEvent { get; }

        public bool IsVisible => this != null && gameObject.activeInHierarchy;

        /// <summary>
        /// Sets the DataContext; the task completes once the view has started, so the new model is
        /// shown by then.
        /// </summary>
        public Task SetDataContextAsync(object dataContext)
        {
            DataContext = dataContext;
            if (_isStarted) return Task.CompletedTask;
            _started ??= new TaskCompletionSource<object>();
            return _started.Task;
        }

        /// <summary>
        /// Calls the action now and then every interval, until the DataContext changes or the view
        /// is destroyed.
        /// </summary>
        public IDisposable AddIntervalUpdateForDataContext(Action update, TimeSpan interval, bool isUpdatingFirst = true)
        {
            var d = IntervalUpdater.Start(update, interval, ErrorHandlingMethod.Ignore, isUpdatingFirst);
            DataContextDisposables.Add(d);
            return d;
        }

        /// <summary>
        /// A new view of the given class under the parent, made from the prefab of the class's name.
        /// </summary>
        internal static CommonView CreateView(Type viewType, Transform parent)
        {
            var prefab = Resources.Load<GameObject>(viewType.Name);
            if (prefab == null) throw new InvalidOperationException($"No prefab named {viewType.Name}.");
            return (CommonView)Instantiate(prefab, parent).GetComponent(viewType);
        }

        /// <summary>
        /// Called after the DataContext has changed, before DataContextChanged is raised.
        /// </summary>
        protected virtual void OnDataContextChanged()
        {
        }

        protected virtual void AwakeInternal()
        {
        }

        protected virtual void StartInternal()
        {
        }

        protected virtual void OnDisableInternal()
        {
        }

        protected virtual void OnDestroyInternal()
        {
        }

        /// <summary>
        /// Called once after StartInternal; the token is cancelled when the view is destroyed.
        /// </summary>
        protected virtual void OnInitialized(CancellationToken ct)
        {
        }

        /// <summary>
        /// Called when the view is destroyed, after OnDestroyInternal.
        /// </summary>
        protected virtual Task OnDestroyAsync()
        {
            return Task.CompletedTask;
        }

        private void Awake()
        {
            AwakeInternal();
        }

        private void Start()
        {
            StartInternal();
            _isStarted = true;
            OnInitialized(_lifetime.Token);
            _started?.TrySetResult(null);
        }

        private void OnDisable()
        {
            OnDisableInternal();
        }

        private void OnDestroy()
        {
            OnDestroyInternal();
            _lifetime.Cancel();
            OnDestroyAsync().ContinueWith(t => Debug.LogException(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
            DataContextDisposables.Dispose();
            Disposables.Dispose();
            Unbind(_dataContext);
            _started?.TrySetCanceled();
        }

        private void Bind(object dataContext)
        {
            if (dataContext is INotifyPropertyChanged notifier) notifier.PropertyChanged += OnSourcePropertyChanged;
            if (dataContext is DisposeOnDetachingBindableBase model) model.Attach();
        }

        private void Unbind(object dataContext)
        {
            if (dataContext is INotifyPropertyChanged notifier) notifier.PropertyChanged -= OnSourcePropertyChanged;
            if (dataContext is DisposeOnDetachingBindableBase model) model.Detach();
        }

        private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _sourcePropertyChanged.OnNext(new EventPattern<PropertyChangedEventArgs>(sender, e));
        }
    }
}
