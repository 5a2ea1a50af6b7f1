// The studio framework's QuerySystem, written from its callers: values asked for by name
// ("SystemCamera", "CurrentScene", "GameIsPaused", "GestureShapes", "InternalVersion"...) and
// answered by whoever registered a resolver under that name, for as long as it is registered.
using System;
using System.Collections.Generic;

namespace Common.Query
{
    public static class QuerySystem
    {
        private class Request : IQueryRequest, IMutableQueryResult
        {
            public object value;

            public void Set(object value)
            {
                this.value = value;
            }
        }

        private static readonly Dictionary<string, Action<IQueryRequest, IMutableQueryResult>> resolvers =
            new Dictionary<string, Action<IQueryRequest, IMutableQueryResult>>();

        /// <summary>
        /// A later registration under the same name replaces the earlier one.
        /// </summary>
        public static void RegisterResolver(string name, Action<IQueryRequest, IMutableQueryResult> resolver)
        {
            resolvers[name] = resolver;
        }

        public static void RemoveResolver(string name)
        {
            resolvers.Remove(name);
        }

        public static bool HasResolver(string name)
        {
            return resolvers.ContainsKey(name);
        }

        /// <summary>
        /// Asks the resolver registered under name and returns what it Set. Callers ask HasResolver()
        /// first when the resolver may be absent, so a missing one is logged as an error and gives
        /// the default, as does a resolver that sets nothing.
        /// </summary>
        public static T Query<T>(string name)
        {
            Action<IQueryRequest, IMutableQueryResult> resolver;
            if (!resolvers.TryGetValue(name, out resolver))
            {
                UnityEngine.Debug.LogError(string.Format("QuerySystem::Query No resolver for {0}\n", name));
                return default(T);
            }

            Request request = new Request();
            resolver(request, request);
            if (request.value == null)
            {
                return default(T);
            }

            return (T)request.value;
        }
    }
}
