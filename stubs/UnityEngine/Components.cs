// Stand-in for the Unity engine (UnityEngine): Camera, Canvas, Sprite and the other plain components and assets.
// Nothing is rendered; they keep the values the game sets. Unity's documented behaviour, only what the game calls.
using System.Linq;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera }

    public class Sprite : Object { }

    /// <summary>No glyphs here: every character at size N advances round(N * 0.6) pixels (size 0: the default 14).</summary>
    public class Font : Object
    {
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
        {
            int pixels = size > 0 ? size : 14;
            info = new CharacterInfo { index = ch, size = size, advance = Mathf.RoundToInt(pixels * 0.6f) };
            return true;
        }
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera;
        public int sortingOrder;
        public float planeDistance = 100f;
    }

    public class Camera : Behaviour
    {
        public float depth;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;

        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")) ?? Object.FindObjectOfType<Camera>(); }
        }

        private float HalfHeightAt(float distance)
        {
            return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float half = HalfHeightAt(position.z);
            float scale = half / (Screen.height * 0.5f);
            Vector3 local = new Vector3((position.x - Screen.width * 0.5f) * scale, (position.y - Screen.height * 0.5f) * scale, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float half = HalfHeightAt(local.z);
            float scale = half == 0f ? 0f : (Screen.height * 0.5f) / half;
            return new Vector3(local.x * scale + Screen.width * 0.5f, local.y * scale + Screen.height * 0.5f, local.z);
        }
    }

    /// <summary>Physics is stepped by the engine after each FixedUpdate.</summary>
    public static partial class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        static partial void StepBodies(float dt);
        internal static void Step(float dt) { StepBodies(dt); }
    }
}

namespace UnityEngine
{
    public class AudioClip : Object { }

    /// <summary>Keeps what it would play; the Player's `screen` shows a playing clip.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
    }
}
