// Stand-in for the uPromise asset: only the members the game calls.
// A promise settles once: resolved with a value (Deferred.Resolve gives null) or rejected with the
// exception a callback threw. Callbacks run synchronously, in the order they were registered, when
// the promise settles; a callback registered after that runs at once. Not thread-safe: like the
// game's coroutines, everything is expected on one thread.
using System;
using System.Collections.Generic;

namespace uPromise
{
    /// <summary>The producer side: the game creates one, hands out Promise and calls Resolve when done.</summary>
    public class Deferred
    {
        public Deferred()
        {
            Promise = new Promise();
        }

        public Promise Promise { get; }

        /// <summary>Resolves Promise with a null value. A second call does nothing.</summary>
        public void Resolve()
        {
            Promise.Settle(null, null);
        }
    }

    public class Promise
    {
        private enum State { Pending, Resolved, Rejected }

        private State state = State.Pending;
        private object value;
        private Exception error;
        private List<Action> pending = new List<Action>();

        internal Promise() { }

        /// <summary>
        /// Runs onResolved with the resolved value. The returned promise resolves with null after it,
        /// or rejects with the exception it throws; if this promise rejects, onResolved is skipped and
        /// the returned promise rejects with the same exception.
        /// </summary>
        public Promise Then(Action<object> onResolved)
        {
            var next = new Promise();
            OnSettled(() =>
            {
                if (state == State.Rejected)
                {
                    next.Settle(null, error);
                    return;
                }
                Exception thrown = Run(() => onResolved?.Invoke(value));
                next.Settle(null, thrown);
            });
            return next;
        }

        /// <summary>
        /// Chains a further asynchronous step: the returned promise settles as the promise that
        /// onResolved returns (a null return resolves it with null at once).
        /// </summary>
        public Promise Then(Func<object, Promise> onResolved)
        {
            var next = new Promise();
            OnSettled(() =>
            {
                if (state == State.Rejected)
                {
                    next.Settle(null, error);
                    return;
                }
                Promise inner = null;
                Exception thrown = Run(() => inner = onResolved?.Invoke(value));
                if (thrown != null)
                {
                    next.Settle(null, thrown);
                }
                else if (inner == null)
                {
                    next.Settle(null, null);
                }
                else
                {
                    inner.OnSettled(() => next.Settle(inner.value, inner.error));
                }
            });
            return next;
        }

        /// <summary>
        /// Runs onRejected with the error if this promise rejects. The returned promise settles as this
        /// one did (or rejects with what onRejected throws).
        /// </summary>
        public Promise Fail(Action<Exception> onRejected)
        {
            var next = new Promise();
            OnSettled(() =>
            {
                Exception thrown = null;
                if (state == State.Rejected)
                {
                    thrown = Run(() => onRejected?.Invoke(error));
                }
                next.Settle(value, thrown ?? error);
            });
            return next;
        }

        /// <summary>
        /// Runs onSettled whichever way this promise settles; it receives the resolved value, or the
        /// exception when rejected. The returned promise settles as this one did (or rejects with what
        /// onSettled throws).
        /// </summary>
        public Promise Finally(Action<object> onSettled)
        {
            var next = new Promise();
            OnSettled(() =>
            {
                Exception thrown = Run(() => onSettled?.Invoke(state == State.Rejected ? error : value));
                next.Settle(value, thrown ?? error);
            });
            return next;
        }

        /// <summary>
        /// Resolves once every given promise has resolved, with an object[] of their values in the given
        /// order; rejects as soon as one rejects. No promises (or only nulls) resolves at once.
        /// </summary>
        public static Promise All(params Promise[] promises)
        {
            var all = new Promise();
            int count = promises == null ? 0 : promises.Length;
            var values = new object[count];
            int remaining = count;
            if (count == 0)
            {
                all.Settle(values, null);
                return all;
            }
            for (int i = 0; i < count; i++)
            {
                int index = i;
                Promise p = promises[i];
                if (p == null)
                {
                    if (--remaining == 0) all.Settle(values, null);
                    continue;
                }
                p.OnSettled(() =>
                {
                    if (p.state == State.Rejected)
                    {
                        all.Settle(null, p.error);
                        return;
                    }
                    values[index] = p.value;
                    if (--remaining == 0) all.Settle(values, null);
                });
            }
            return all;
        }

        /// <summary>
        /// Calls each function only after the promise of the one before it has resolved. Resolves with an
        /// object[] of the values in order once the last has resolved; rejects (and calls no further
        /// functions) when one rejects or a function throws. A null function or a null promise counts
        /// as resolved with null.
        /// </summary>
        public static Promise AllSequentially(params Func<Promise>[] steps)
        {
            var all = new Promise();
            int count = steps == null ? 0 : steps.Length;
            var values = new object[count];
            RunStep(steps, 0, values, all);
            return all;
        }

        private static void RunStep(Func<Promise>[] steps, int index, object[] values, Promise all)
        {
            if (index >= values.Length)
            {
                all.Settle(values, null);
                return;
            }
            Promise p = null;
            Exception thrown = Run(() => p = steps[index]?.Invoke());
            if (thrown != null)
            {
                all.Settle(null, thrown);
                return;
            }
            if (p == null)
            {
                RunStep(steps, index + 1, values, all);
                return;
            }
            p.OnSettled(() =>
            {
                if (p.state == State.Rejected)
                {
                    all.Settle(null, p.error);
                    return;
                }
                values[index] = p.value;
                RunStep(steps, index + 1, values, all);
            });
        }

        internal void Settle(object result, Exception failure)
        {
            if (state != State.Pending) return;
            value = failure == null ? result : null;
            error = failure;
            state = failure == null ? State.Resolved : State.Rejected;
            List<Action> callbacks = pending;
            pending = null;
            foreach (Action callback in callbacks)
            {
                callback();
            }
        }

        private void OnSettled(Action callback)
        {
            if (state == State.Pending)
            {
                pending.Add(callback);
            }
            else
            {
                callback();
            }
        }

        /// <summary>
        /// Runs a game callback; an exception it throws becomes the rejection of the chained promise and
        /// is also written to standard error, so that it is not lost when nothing calls Fail.
        /// </summary>
        private static Exception Run(Action action)
        {
            try
            {
                action();
                return null;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                return e;
            }
        }
    }
}
