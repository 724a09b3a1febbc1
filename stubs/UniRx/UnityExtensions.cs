// Stand-in for UniRx: the UnityEvent and UI component extensions (AsObservable, OnClickAsObservable,
// OnValueChangedAsObservable, OnEndEditAsObservable) and, in UniRx.Triggers, ObservableEventTrigger and
// OnPointerClickAsObservable.
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UniRx
{
    public static class UnityEventExtensions
    {
        public static IObservable<Unit> AsObservable(this UnityEvent unityEvent) =>
            Observable.Create<Unit>(observer =>
            {
                UnityAction handler = () => observer.OnNext(Unit.Default);
                unityEvent.AddListener(handler);
                return () => unityEvent.RemoveListener(handler);
            });

        public static IObservable<T> AsObservable<T>(this UnityEvent<T> unityEvent) =>
            Observable.Create<T>(observer =>
            {
                UnityAction<T> handler = observer.OnNext;
                unityEvent.AddListener(handler);
                return () => unityEvent.RemoveListener(handler);
            });
    }

    public static class UnityUIComponentExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this Button button) => button.onClick.AsObservable();

        /// <summary>The current value at once, then each change.</summary>
        public static IObservable<float> OnValueChangedAsObservable(this Slider slider) =>
            Observable.Defer(() => slider.onValueChanged.AsObservable().StartWith(slider.value));

        public static IObservable<string> OnEndEditAsObservable(this InputField inputField) => inputField.onEndEdit.AsObservable();
    }
}

namespace UniRx.Triggers
{
    /// <summary>
    /// Only pointer clicks are handled here; UniRx's ObservableEventTrigger also implements the
    /// other pointer, drag, select and submit handlers.
    /// </summary>
    [DisallowMultipleComponent]
    public class ObservableEventTrigger : MonoBehaviour, IPointerClickHandler
    {
        private readonly Subject<PointerEventData> m_OnPointerClick = new Subject<PointerEventData>();

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData) => m_OnPointerClick.OnNext(eventData);

        public IObservable<PointerEventData> OnPointerClickAsObservable() => m_OnPointerClick;

        private void OnDestroy() => m_OnPointerClick.OnCompleted();
    }

    /// <summary>
    /// A null component throws here where UniRx returns an empty stream, and the clicks come
    /// through ObservableEventTrigger, not UniRx's own click trigger.
    /// </summary>
    public static class ObservableTriggerExtensions
    {
        /// <summary>The clicks on the component's object (a trigger component is added to it).</summary>
        public static IObservable<PointerEventData> OnPointerClickAsObservable(this UIBehaviour component) =>
            (component.GetComponent<ObservableEventTrigger>() ?? component.gameObject.AddComponent<ObservableEventTrigger>())
                .OnPointerClickAsObservable();
    }
}
