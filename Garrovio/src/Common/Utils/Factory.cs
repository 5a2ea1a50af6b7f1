// The studio framework's Factory, written from its callers: a static service locator keyed by type.
// Objects register themselves (Awake/OnEnable/Start) and clean up (OnDisable/OnDestroy); everything
// else looks them up with Get<T>(), or checks Has<T>() first when the object may be absent.
using System;
using System.Collections.Generic;

namespace Common.Utils
{
    public static class Factory
    {
        private static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        /// <summary>
        /// Registers the instance under T. A later registration under the same T replaces the earlier one.
        /// </summary>
        public static void Register<T>(T instance)
        {
            instances[typeof(T)] = instance;
        }

        /// <summary>
        /// The instance registered under T. Callers treat a missing one as a setup error (they ask Has<T>()
        /// when it may legitimately be absent), so this logs an error and returns the default.
        /// </summary>
        public static T Get<T>()
        {
            object instance;
            if (!instances.TryGetValue(typeof(T), out instance))
            {
                UnityEngine.Debug.LogError(string.Format("Factory::Get Nothing is registered as {0}\n", typeof(T).Name));
                return default(T);
            }

            return (T)instance;
        }

        /// <summary>
        /// Removes whatever is registered under T.
        /// </summary>
        public static void Clean<T>()
        {
            instances.Remove(typeof(T));
        }

        public static bool Has<T>()
        {
            return instances.ContainsKey(typeof(T));
        }
    }
}
