// Stand-in for the UniRx asset: its own IObservable<T> (the game names UniRx.IObservable<long>), Unit,
// Subscribe, and the operators the game calls. Frames and time come from the engine: IntervalFrame and
// ObserveEveryValueChanged count the engine's frames, Throttle measures the engine's unscaled clock (it
// advances by one frame's length each frame, so runs repeat exactly). TakeUntilDisable / TakeUntilDestroy
// end a stream with the life of a GameObject, through the trigger components in UniRx.Triggers.
using System;
using System.Collections.Generic;
using UniRx.Triggers;
using UnityEngine;

namespace UniRx
{
    /// <summary>
    /// A push-based stream; the observer side is System.IObserver&lt;T&gt;, and every UniRx.IObservable is also a
    /// System.IObservable. The game only names it fully qualified, so files that import both System and
    /// UniRx see no ambiguity.
    /// </summary>
    public interface IObservable<out T> : System.IObservable<T> { }

    /// <summary>The value of a stream whose values carry nothing (a frame, a click).</summary>
    [Serializable]
    public struct Unit : IEquatable<Unit>
    {
        public static readonly Unit Default = new Unit();

        public bool Equals(Unit other) { return true; }
        public override bool Equals(object obj) { return obj is Unit; }
        public override int GetHashCode() { return 0; }
        public override string ToString() { return "()"; }
    }

    public static class ObservableExtensions
    {
        /// <summary>Calls onNext for each value; an error is rethrown to whoever published it.</summary>
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            if (source == null) { throw new ArgumentNullException(nameof(source)); }
            if (onNext == null) { throw new ArgumentNullException(nameof(onNext)); }
            return source.Subscribe(new ActionObserver<T>(onNext));
        }
    }

    public static class Observable
    {
        internal static IObservable<T> Create<T>(Func<System.IObserver<T>, IDisposable> subscribe)
        {
            return new AnonymousObservable<T>(subscribe);
        }

        internal static IObservable<T> Empty<T>()
        {
            return Create<T>(observer =>
            {
                observer.OnCompleted();
                return ActionDisposable.Empty;
            });
        }

        #region Frames and time
        /// <summary>0, 1, 2... one every intervalFrameCount engine frames, counted from the frame of the subscription.</summary>
        public static IObservable<long> IntervalFrame(int intervalFrameCount)
        {
            if (intervalFrameCount < 1) { intervalFrameCount = 1; }
            return Create<long>(observer =>
            {
                long index = 0;
                int last = Time.frameCount;
                return FrameDispatcher.EveryFrame(() =>
                {
                    if (Time.frameCount - last < intervalFrameCount) { return; }
                    last = Time.frameCount;
                    observer.OnNext(index++);
                });
            });
        }

        /// <summary>
        /// The selected value at once, then each time it differs from the last one published, checked once an
        /// engine frame; completes when the source is a UnityEngine.Object that has been destroyed.
        /// </summary>
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector)
            where TSource : class
        {
            if (propertySelector == null) { throw new ArgumentNullException(nameof(propertySelector)); }
            return Create<TProperty>(observer =>
            {
                if (IsGone(source))
                {
                    observer.OnCompleted();
                    return ActionDisposable.Empty;
                }
                IEqualityComparer<TProperty> comparer = EqualityComparer<TProperty>.Default;
                TProperty current = propertySelector(source);
                observer.OnNext(current);
                return FrameDispatcher.EveryFrame(() =>
                {
                    if (IsGone(source))
                    {
                        observer.OnCompleted();
                        return;
                    }
                    TProperty next;
                    try
                    {
                        next = propertySelector(source);
                    }
                    catch (Exception e)
                    {
                        observer.OnError(e);
                        return;
                    }
                    if (comparer.Equals(current, next)) { return; }
                    current = next;
                    observer.OnNext(next);
                });
            });
        }

        private static bool IsGone(object source)
        {
            return source == null || (source is UnityEngine.Object unityObject && unityObject == null);
        }

        /// <summary>
        /// The last value once dueTime has passed with no newer one (a newer value restarts the wait). The wait
        /// is measured on the engine's unscaled clock and checked once a frame; a value still waiting when the
        /// source completes is published before the completion.
        /// </summary>
        public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            if (source == null) { throw new ArgumentNullException(nameof(source)); }
            double due = Math.Max(0.0, dueTime.TotalSeconds);
            // Within a small part of a frame: the engine's clock is a sum of float frame lengths.
            const double slack = 1e-4;
            return Create<T>(observer =>
            {
                T latest = default(T);
                bool waiting = false;
                double since = 0;
                IDisposable timer = null;
                void StopTimer()
                {
                    timer?.Dispose();
                    timer = null;
                }
                IDisposable subscription = source.Subscribe(new ActionObserver<T>(
                    value =>
                    {
                        latest = value;
                        waiting = true;
                        since = Time.unscaledTime;
                        if (timer != null) { return; }
                        timer = FrameDispatcher.EveryFrame(() =>
                        {
                            if (!waiting || Time.unscaledTime - since < due - slack) { return; }
                            waiting = false;
                            StopTimer();
                            T publish = latest;
                            latest = default(T);
                            observer.OnNext(publish);
                        });
                    },
                    error =>
                    {
                        waiting = false;
                        StopTimer();
                        observer.OnError(error);
                    },
                    () =>
                    {
                        StopTimer();
                        if (waiting)
                        {
                            waiting = false;
                            observer.OnNext(latest);
                        }
                        observer.OnCompleted();
                    }));
                return new CompositeDisposable(subscription, new ActionDisposable(StopTimer));
            });
        }
        #endregion

        #region Filtering and grouping
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            if (source == null) { throw new ArgumentNullException(nameof(source)); }
            if (predicate == null) { throw new ArgumentNullException(nameof(predicate)); }
            return Create<T>(observer => source.Subscribe(new ActionObserver<T>(
                value =>
                {
                    bool pass;
                    try
                    {
                        pass = predicate(value);
                    }
                    catch (Exception e)
                    {
                        observer.OnError(e);
                        return;
                    }
                    if (pass) { observer.OnNext(value); }
                },
                observer.OnError,
                observer.OnCompleted)));
        }

        /// <summary>The source's values after its first count.</summary>
        public static IObservable<T> Skip<T>(this IObservable<T> source, int count)
        {
            if (source == null) { throw new ArgumentNullException(nameof(source)); }
            return Create<T>(observer =>
            {
                int skipped = 0;
                return source.Subscribe(new ActionObserver<T>(
                    value => { if (skipped < count) { skipped++; } else { observer.OnNext(value); } },
                    observer.OnError,
                    observer.OnCompleted));
            });
        }

        /// <summary>
        /// Collects the source's values and publishes them as one list each time windowBoundaries publishes
        /// (an empty list if none came); when either stream completes, what was collected is published, then the completion.
        /// </summary>
        public static IObservable<IList<TSource>> Buffer<TSource, TBufferClosing>(this IObservable<TSource> source, IObservable<TBufferClosing> windowBoundaries)
        {
            if (source == null) { throw new ArgumentNullException(nameof(source)); }
            if (windowBoundaries == null) { throw new ArgumentNullException(nameof(windowBoundaries)); }
            return Create<IList<TSource>>(observer =>
            {
                List<TSource> buffer = new List<TSource>();
                void Flush()
                {
                    List<TSource> full = buffer;
                    buffer = new List<TSource>();
                    observer.OnNext(full);
                }
                void Finish()
                {
                    Flush();
                    observer.OnCompleted();
                }
                IDisposable values = source.Subscribe(new ActionObserver<TSource>(value => buffer.Add(value), observer.OnError, Finish));
                IDisposable closings = windowBoundaries.Subscribe(new ActionObserver<TBufferClosing>(_ => Flush(), observer.OnError, Finish));
                return new CompositeDisposable(values, closings);
            });
        }
        #endregion

        #region Ending with a GameObject
        /// <summary>The source until the component's GameObject is deactivated (itself or a parent) or destroyed; then it completes.</summary>
        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, Component target)
        {
            return TakeUntilDisable(source, target == null ? null : target.gameObject);
        }

        /// <summary>The source until the GameObject is deactivated (itself or a parent) or destroyed; then it completes.</summary>
        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, GameObject target)
        {
            if (source == null) { throw new ArgumentNullException(nameof(source)); }
            return TakeUntilGone(source, target, go => TriggerLookup.Of<ObservableDisableTrigger>(go).OnDisableAsObservable());
        }

        /// <summary>The source until the component's GameObject is destroyed; then it completes.</summary>
        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, Component target)
        {
            return TakeUntilDestroy(source, target == null ? null : target.gameObject);
        }

        /// <summary>The source until the GameObject is destroyed; then it completes.</summary>
        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, GameObject target)
        {
            if (source == null) { throw new ArgumentNullException(nameof(source)); }
            return TakeUntilGone(source, target, go => TriggerLookup.Of<ObservableDestroyTrigger>(go).OnDestroyAsObservable());
        }

        /// <summary>
        /// The source until the trigger publishes or completes. A GameObject already destroyed ends the stream at
        /// once; one found destroyed when a value comes (a trigger never woken gets no OnDestroy) ends it then.
        /// </summary>
        private static IObservable<T> TakeUntilGone<T>(IObservable<T> source, GameObject target, Func<GameObject, IObservable<Unit>> trigger)
        {
            return Create<T>(observer =>
            {
                if (target == null)
                {
                    observer.OnCompleted();
                    return ActionDisposable.Empty;
                }
                // The end is watched first, so that a value published during the subscription which ends the
                // GameObject's life (the subscriber deactivates it) still ends the stream.
                IDisposable end = trigger(target).Subscribe(new ActionObserver<Unit>(_ => observer.OnCompleted(), observer.OnError, observer.OnCompleted));
                IDisposable values = source.Subscribe(new ActionObserver<T>(
                    value =>
                    {
                        if (target == null) { observer.OnCompleted(); }
                        else { observer.OnNext(value); }
                    },
                    observer.OnError,
                    observer.OnCompleted));
                return new CompositeDisposable(end, values);
            });
        }
        #endregion
    }
}
