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

        public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle) =>
            Observable.Defer(() => toggle.onValueChanged.AsObservable().StartWith(toggle.isOn));

        public static IObservable<string> OnEndEditAsObservable(this InputField inputField) => inputField.onEndEdit.AsObservable();

        public static IObservable<string> OnValueChangedAsObservable(this InputField inputField) =>
            Observable.Defer(() => inputField.onValueChanged.AsObservable().StartWith(inputField.text));
    }
}

namespace UniRx.Triggers
{
    public abstract class ObservableTriggerBase : MonoBehaviour
    {
    }

    [DisallowMultipleComponent]
    public class ObservablePointerClickTrigger : ObservableTriggerBase, IPointerClickHandler
    {
        private readonly Subject<PointerEventData> m_OnPointerClick = new Subject<PointerEventData>();

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData) => m_OnPointerClick.OnNext(eventData);

        public IObservable<PointerEventData> OnPointerClickAsObservable() => m_OnPointerClick;

        private void OnDestroy() => m_OnPointerClick.OnCompleted();
    }

    [DisallowMultipleComponent]
    public class ObservableEventTrigger : ObservableTriggerBase, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        private readonly Subject<PointerEventData> m_OnPointerClick = new Subject<PointerEventData>();
        private readonly Subject<PointerEventData> m_OnPointerDown = new Subject<PointerEventData>();
        private readonly Subject<PointerEventData> m_OnPointerUp = new Subject<PointerEventData>();

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData) => m_OnPointerClick.OnNext(eventData);

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData) => m_OnPointerDown.OnNext(eventData);

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData) => m_OnPointerUp.OnNext(eventData);

        public IObservable<PointerEventData> OnPointerClickAsObservable() => m_OnPointerClick;

        public IObservable<PointerEventData> OnPointerDownAsObservable() => m_OnPointerDown;

        public IObservable<PointerEventData> OnPointerUpAsObservable() => m_OnPointerUp;

        private void OnDestroy()
        {
            m_OnPointerClick.OnCompleted();
            m_OnPointerDown.OnCompleted();
            m_OnPointerUp.OnCompleted();
        }
    }

    public static class ObservableTriggerExtensions
    {
        private static T GetOrAddComponent<T>(GameObject gameObject) where T : Component =>
            gameObject.GetComponent<T>() ?? gameObject.AddComponent<T>();

        /// <summary>The clicks on the component's object (a trigger component is added to it).</summary>
        public static IObservable<PointerEventData> OnPointerClickAsObservable(this UIBehaviour component)
        {
            if (component == null || component.gameObject == null)
            {
                return Observable.Empty<PointerEventData>();
            }
            return GetOrAddComponent<ObservablePointerClickTrigger>(component.gameObject).OnPointerClickAsObservable();
        }
    }
}
