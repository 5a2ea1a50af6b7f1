// Stand-in for the UniRx asset: ReactiveProperty and the serializable field types the game declares.
// The value lives in a serialized field, so the engine's serializer gives each field its default and copies
// it when an object is cloned; the subscribers are never serialized (a clone starts with none).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    /// <summary>
    /// A value that can be observed: Subscribe hands the current value to the new subscriber at once, then
    /// every change; setting the value it already has publishes nothing.
    /// </summary>
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>
    {
        [SerializeField]
        private T value;

        [NonSerialized]
        private ObserverList<T> observers;

        public ReactiveProperty() { }

        public ReactiveProperty(T initialValue) { value = initialValue; }

        public T Value
        {
            get { return value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) { return; }
                this.value = value;
                observers?.OnNext(value);
            }
        }

        public IDisposable Subscribe(System.IObserver<T> observer)
        {
            if (observer == null) { throw new ArgumentNullException(nameof(observer)); }
            // The clone and serializer paths may build the object without running an initializer: make the list here.
            if (observers == null) { observers = new ObserverList<T>(); }
            IDisposable subscription = observers.Add(observer);
            try
            {
                observer.OnNext(value);
            }
            catch
            {
                // The subscriber never got its subscription back: do not keep it.
                subscription.Dispose();
                throw;
            }
            return subscription;
        }
    }

    [Serializable]
    public class IntReactiveProperty : ReactiveProperty<int>
    {
        public IntReactiveProperty() { }
        public IntReactiveProperty(int initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty() { }
        public BoolReactiveProperty(bool initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class FloatReactiveProperty : ReactiveProperty<float>
    {
        public FloatReactiveProperty() { }
    }

    [Serializable]
    public class StringReactiveProperty : ReactiveProperty<string>
    {
        public StringReactiveProperty() { }
        public StringReactiveProperty(string initialValue) : base(initialValue) { }
    }
}
