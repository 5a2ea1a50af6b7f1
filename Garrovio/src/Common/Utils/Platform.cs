// The studio framework's Platform and PlatformType, written from their callers: which platform the
// game runs on, read from UnityEngine.Application.
using UnityEngine;

namespace Common.Utils
{
    public enum PlatformType
    {
        ANDROID,
        EDITOR,
        OTHER,
    }

    public static class Platform
    {
        public static bool IsAndroid()
        {
            return Application.platform == RuntimePlatform.Android;
        }

        public static bool IsEditor()
        {
            return Application.isEditor;
        }

        /// <summary>
        /// EDITOR when running in the editor (whatever platform it targets), ANDROID on an Android
        /// device, OTHER anywhere else.
        /// </summary>
        public static PlatformType GetPlatfromType()
        {
            if (IsEditor())
            {
                return PlatformType.EDITOR;
            }

            if (IsAndroid())
            {
                return PlatformType.ANDROID;
            }

            return PlatformType.OTHER;
        }
    }
}
