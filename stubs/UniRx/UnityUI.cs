// Stand-in for the UniRx asset: its extensions for the engine's UI components (UnityEngine.UI).
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx
{
    public static class UnityUIComponentExtensions
    {
        /// <summary>Unit at each click of the button (each call of onClick), until the subscription is disposed.</summary>
        public static IObservable<Unit> OnClickAsObservable(this Button button)
        {
            if (button == null) { throw new ArgumentNullException(nameof(button)); }
            return Observable.Create<Unit>(observer =>
            {
                UnityAction listener = () => observer.OnNext(Unit.Default);
                button.onClick.AddListener(listener);
                return new ActionDisposable(() => button.onClick.RemoveListener(listener));
            });
        }

        /// <summary>The toggle's isOn at once, then each change of it, until the subscription is disposed.</summary>
        public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle)
        {
            if (toggle == null) { throw new ArgumentNullException(nameof(toggle)); }
            return Observable.Create<bool>(observer =>
            {
                UnityAction<bool> listener = observer.OnNext;
                toggle.onValueChanged.AddListener(listener);
                IDisposable subscription = new ActionDisposable(() => toggle.onValueChanged.RemoveListener(listener));
                try
                {
                    observer.OnNext(toggle.isOn);
                }
                catch
                {
                    subscription.Dispose();
                    throw;
                }
                return subscription;
            });
        }

        /// <summary>Writes each value, as text, into the Text's text.</summary>
        public static IDisposable SubscribeToText<T>(this IObservable<T> source, Text text)
        {
            if (text == null) { throw new ArgumentNullException(nameof(text)); }
            return source.Subscribe(value => text.text = value == null ? "" : value.ToString());
        }
    }
}
