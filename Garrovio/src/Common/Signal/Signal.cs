// The studio framework's Signal, written from its callers: a named event kept in static fields
// (the game's signal classes). The dispatcher clears and adds parameters on the signal
// itself, then calls Dispatch(); listeners (void handler(ISignalParameters)) are added in OnEnable
// and removed in OnDisable.
using System;
using System.Collections.Generic;

namespace Common.Signal
{
    public class Signal
    {
        private class Parameters : ISignalParameters
        {
            public readonly Dictionary<string, object> values = new Dictionary<string, object>();

            public object GetParameter(string key)
            {
                object value;
                values.TryGetValue(key, out value);
                return value;
            }
        }

        private readonly string name;
        private readonly List<Action<ISignalParameters>> listeners = new List<Action<ISignalParameters>>();
        private readonly Parameters parameters = new Parameters();

        public Signal(string name)
        {
            this.name = name;
        }

        public void AddListener(Action<ISignalParameters> listener)
        {
            listeners.Add(listener);
        }

        public void RemoveListener(Action<ISignalParameters> listener)
        {
            listeners.Remove(listener);
        }

        /// <summary>
        /// Adds a value for the next Dispatch(); a key added again takes the new value.
        /// </summary>
        public void AddParameter(string key, object value)
        {
            parameters.values[key] = value;
        }

        public void ClearParameters()
        {
            parameters.values.Clear();
        }

        /// <summary>
        /// Calls every listener with the current parameters. The listeners are those present when
        /// Dispatch() starts, so a listener may add or remove listeners (itself included) meanwhile.
        /// </summary>
        public void Dispatch()
        {
            foreach (Action<ISignalParameters> listener in listeners.ToArray())
            {
                listener(parameters);
            }
        }
    }
}
