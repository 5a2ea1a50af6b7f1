// The studio framework's Assertion, written from its callers: checks of set-up and of states that
// must not happen. A failed check logs the message as an error and throws, so the Unity message
// (Awake, Update, a handler...) that made it stops there.
using System;

namespace Common.Utils
{
    public static class Assertion
    {
        public static void Assert(bool condition)
        {
            Assert(condition, "Assertion failed");
        }

        public static void Assert(bool condition, string message)
        {
            if (!condition)
            {
                Fail(message);
            }
        }

        /// <summary>
        /// Also fails for a destroyed Unity object or a serialized reference left empty, which Unity
        /// reports as null through its overloaded comparison.
        /// </summary>
        public static void AssertNotNull(object target)
        {
            AssertNotNull(target, "Assertion failed: reference is null");
        }

        public static void AssertNotNull(object target, string message)
        {
            if (target == null || (target is UnityEngine.Object && (UnityEngine.Object)target == null))
            {
                Fail(message);
            }
        }

        public static void AssertNotEmpty(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                Fail("Assertion failed: string is null or empty");
            }
        }

        private static void Fail(string message)
        {
            UnityEngine.Debug.LogError(message);
            throw new Exception(message);
        }
    }
}
