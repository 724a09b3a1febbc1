/*
 * Turns a button's pointer down and up into an observable of press states by attaching an observer
 * component to the button's object and handing out that component's stream.
 */
using System;
using System.Reactive.Subjects;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace WelneLio.UI.Controls
{
    public static class ButtonExtensions
    {
        /// <summary>
        /// True when the button is pressed down, false when it is released.
        /// </summary>
        public static IObservable<bool> OnPressAsObservable(Button button)
        {
            var observer = button.GetComponent<PressObserver>();
            // Reusing the observer already on the button means repeated calls share one component
            // and one stream rather than stacking handlers.
            if (observer == null) observer = button.gameObject.AddComponent<PressObserver>();
            return observer.Pressed;
        }

        private class PressObserver : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
        {
            private readonly Subject<bool> _pressed = new Subject<bool>();

            public IObservable<bool> Pressed => _pressed;

            public void OnPointerDown(PointerEventData eventData) => _pressed.OnNext(true);

            public void OnPointerUp(PointerEventData eventData) => _pressed.OnNext(false);
        }
    }
}
