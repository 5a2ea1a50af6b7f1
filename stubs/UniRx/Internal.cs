// Stand-in for the UniRx asset: the plumbing behind its operators (not part of UniRx's surface, all internal).
// Everything runs on the game's one thread, like the engine's messages and coroutines: nothing here is
// thread-safe, and values are delivered synchronously, in the order the observers subscribed.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace UniRx
{
    /// <summary>A disposable that runs its action once, on the first Dispose.</summary>
    internal sealed class ActionDisposable : IDisposable
    {
        internal static readonly IDisposable Empty = new ActionDisposable(null);
        private Action action;

        internal ActionDisposable(Action action) { this.action = action; }

        public void Dispose()
        {
            Action run = action;
            action = null;
            run?.Invoke();
        }
    }

    /// <summary>Disposes several subscriptions together.</summary>
    internal sealed class CompositeDisposable : IDisposable
    {
        private IDisposable[] parts;

        internal CompositeDisposable(params IDisposable[] parts) { this.parts = parts; }

        public void Dispose()
        {
            IDisposable[] run = parts;
            parts = null;
            if (run == null) { return; }
            foreach (IDisposable part in run) { part?.Dispose(); }
        }
    }

    /// <summary>An observer made of three actions. With no error action an error is rethrown, as UniRx's Subscribe does.</summary>
    internal sealed class ActionObserver<T> : IObserver<T>
    {
        private readonly Action<T> onNext;
        private readonly Action<Exception> onError;
        private readonly Action onCompleted;

        internal ActionObserver(Action<T> onNext, Action<Exception> onError = null, Action onCompleted = null)
        {
            this.onNext = onNext;
            this.onError = onError;
            this.onCompleted = onCompleted;
        }

        public void OnNext(T value) { onNext?.Invoke(value); }

        public void OnError(Exception error)
        {
            if (onError != null) { onError(error); }
            else { ExceptionDispatchInfo.Capture(error).Throw(); }
        }

        public void OnCompleted() { onCompleted?.Invoke(); }
    }

    /// <summary>
    /// The observer handed to an operator's subscribe function: it forwards to the subscriber until the stream
    /// ends (OnError, OnCompleted) or the subscriber disposes it, then ignores everything and releases what the
    /// operator subscribed to, even when the end comes before the operator has returned its subscription.
    /// </summary>
    internal sealed class Sink<T> : IObserver<T>, IDisposable
    {
        private IObserver<T> downstream;
        private IDisposable upstream;
        private bool stopped;
        private bool disposed;

        internal Sink(IObserver<T> downstream) { this.downstream = downstream; }

        internal void SetUpstream(IDisposable subscription)
        {
            if (disposed) { subscription?.Dispose(); }
            else { upstream = subscription; }
        }

        public void OnNext(T value)
        {
            if (!stopped) { downstream.OnNext(value); }
        }

        public void OnError(Exception error)
        {
            if (stopped) { return; }
            stopped = true;
            IObserver<T> target = downstream;
            try { target.OnError(error); }
            finally { Dispose(); }
        }

        public void OnCompleted()
        {
            if (stopped) { return; }
            stopped = true;
            IObserver<T> target = downstream;
            try { target.OnCompleted(); }
            finally { Dispose(); }
        }

        public void Dispose()
        {
            stopped = true;
            if (disposed) { return; }
            disposed = true;
            IDisposable run = upstream;
            upstream = null;
            run?.Dispose();
        }
    }

    /// <summary>An observable from a subscribe function; each subscription gets its own Sink.</summary>
    internal sealed class AnonymousObservable<T> : IObservable<T>
    {
        private readonly Func<IObserver<T>, IDisposable> subscribe;

        internal AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (observer == null) { throw new ArgumentNullException(nameof(observer)); }
            Sink<T> sink = new Sink<T>(observer);
            sink.SetUpstream(subscribe(sink));
            return sink;
        }
    }

    /// <summary>
    /// The observers of a hot source. A value goes to the observers subscribed when it is published; one that
    /// unsubscribes while a value is on its way does not get it.
    /// </summary>
    internal sealed class ObserverList<T>
    {
        private sealed class Entry
        {
            internal IObserver<T> observer;
            internal bool alive = true;
        }

        private readonly List<Entry> entries = new List<Entry>();

        internal IDisposable Add(IObserver<T> observer)
        {
            Entry entry = new Entry { observer = observer };
            entries.Add(entry);
            return new ActionDisposable(() =>
            {
                entry.alive = false;
                entries.Remove(entry);
            });
        }

        internal void OnNext(T value)
        {
            foreach (Entry entry in entries.ToArray())
            {
                if (entry.alive) { entry.observer.OnNext(value); }
            }
        }

        internal void OnCompleted()
        {
            Entry[] all = entries.ToArray();
            entries.Clear();
            foreach (Entry entry in all)
            {
                if (!entry.alive) { continue; }
                entry.alive = false;
                entry.observer.OnCompleted();
            }
        }
    }

    /// <summary>A hot source the triggers publish to; once completed, a new subscriber is completed at once.</summary>
    internal sealed class Subject<T> : IObservable<T>
    {
        private readonly ObserverList<T> observers = new ObserverList<T>();
        private bool completed;

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (completed)
            {
                observer.OnCompleted();
                return ActionDisposable.Empty;
            }
            return observers.Add(observer);
        }

        internal void OnNext(T value)
        {
            if (!completed) { observers.OnNext(value); }
        }

        internal void OnCompleted()
        {
            if (completed) { return; }
            completed = true;
            observers.OnCompleted();
        }
    }
}
