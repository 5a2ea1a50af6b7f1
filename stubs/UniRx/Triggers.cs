// Stand-in for the UniRx asset (namespace UniRx.Triggers): the trigger components that turn the engine's
// messages into streams, and UpdateAsObservable. A trigger is a MonoBehaviour added to the GameObject on
// first use (one of each kind per GameObject); the engine sends it Update, OnDisable and OnDestroy like any
// other script, so a stream made from it follows that GameObject's life.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    internal static class TriggerLookup
    {
        /// <summary>The GameObject's trigger of that kind, added if it has none yet.</summary>
        internal static T Of<T>(GameObject gameObject) where T : Component
        {
            T trigger = gameObject.GetComponent<T>();
            return trigger != null ? trigger : gameObject.AddComponent<T>();
        }
    }

    /// <summary>Publishes once a frame, from the engine's Update, while the GameObject is active; completes when it is destroyed.</summary>
    internal sealed class ObservableUpdateTrigger : MonoBehaviour
    {
        [NonSerialized]
        private readonly Subject<Unit> update = new Subject<Unit>();

        internal IObservable<Unit> UpdateAsObservable() { return update; }

        private void Update() { update.OnNext(Unit.Default); }

        private void OnDestroy() { update.OnCompleted(); }
    }

    /// <summary>Publishes when the GameObject stops being active in the hierarchy (or goes away); completes when it is destroyed.</summary>
    internal sealed class ObservableDisableTrigger : MonoBehaviour
    {
        [NonSerialized]
        private readonly Subject<Unit> disable = new Subject<Unit>();

        internal IObservable<Unit> OnDisableAsObservable() { return disable; }

        private void OnDisable() { disable.OnNext(Unit.Default); }

        private void OnDestroy() { disable.OnCompleted(); }
    }

    /// <summary>Publishes, then completes, when the GameObject is destroyed.</summary>
    internal sealed class ObservableDestroyTrigger : MonoBehaviour
    {
        [NonSerialized]
        private readonly Subject<Unit> destroy = new Subject<Unit>();

        internal IObservable<Unit> OnDestroyAsObservable() { return destroy; }

        private void OnDestroy()
        {
            destroy.OnNext(Unit.Default);
            destroy.OnCompleted();
        }
    }

    public static class ObservableTriggerExtensions
    {
        /// <summary>
        /// Unit once a frame (the engine's Update of the component's GameObject) while that GameObject is
        /// active; the stream completes when the GameObject is destroyed.
        /// </summary>
        public static IObservable<Unit> UpdateAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) { return Observable.Empty<Unit>(); }
            ObservableUpdateTrigger trigger = TriggerLookup.Of<ObservableUpdateTrigger>(component.gameObject);
            return trigger.UpdateAsObservable();
        }
    }
}
