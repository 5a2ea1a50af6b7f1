// The studio framework's list helper, written from its callers: a random element of a list (level
// patterns, routines, loading images).
using System.Collections.Generic;

namespace Common.Extensions
{
    public static class ListExtension
    {
        public static T Random<T>(this List<T> list)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
}
