// Stand-in for the Unity engine (UnityEngine.Events): UnityEvent and UnityAction. The scene table's listeners
// stand for the persistent calls a scene file would hold.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void Invoke() { foreach (UnityAction call in listeners.ToArray()) { call(); } }

        /// <summary>A clone's event: each call on an object of the cloned hierarchy is made on its copy.</summary>
        internal UnityEvent CloneFor(Dictionary<Object, Object> map)
        {
            UnityEvent copy = (UnityEvent)System.Activator.CreateInstance(GetType());
            foreach (UnityAction call in listeners)
            {
                copy.listeners.Add(call.Target is Object target && map.TryGetValue(target, out Object mapped)
                    ? (UnityAction)System.Delegate.CreateDelegate(typeof(UnityAction), mapped, call.Method)
                    : call);
            }
            return copy;
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in listeners.ToArray()) { call(arg0); } }
    }
}
