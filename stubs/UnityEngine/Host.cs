// The host's side of the engine stand-in (not a Unity type): what Unity's player does around the game's code.
// The Player and the tests drive the engine through it: the scene table, the frames, input, `click`, `screen`.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>The scene table: each scene's builder, by scene name.</summary>
        public static Dictionary<string, Action> Scenes { get { return SceneManager.Builders; } }

        public static bool QuitRequested { get { return Engine.quitRequested; } }

        /// <summary>Ends what runs (each object gets its OnDisable and OnDestroy) and forgets every object, scene,
        /// time and input, as a fresh start of the program.</summary>
        public static void Reset()
        {
            EndObjects();
            Engine.Reset();
            SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
        }

        /// <summary>Destroys every object, newest first, so the System scene's services outlast the other scenes'
        /// OnDisable and OnDestroy.</summary>
        private static void EndObjects()
        {
            foreach (GameObject root in Engine.AllObjects().Where(g => g.transform.parent == null).Reverse()) { Engine.DestroyNow(root); }
        }

        /// <summary>Loads the first scene before the first frame, as the player does.</summary>
        public static void Start(string firstScene)
        {
            SceneManager.LoadScene(firstScene, LoadSceneMode.Single);
            SceneManager.CompletePendingLoads();
        }

        public static void Frame() { Engine.Frame(); }

        /// <summary>
        /// Makes an object of the scene being built a prefab asset: kept out of the scene's hierarchy, inactive
        /// and unseen, ready to be instantiated; it goes when its scene unloads.
        /// </summary>
        public static T Asset<T>(T obj) where T : Object
        {
            GameObject go = obj as GameObject ?? ((Component)(Object)obj).gameObject;
            GameObject assets = new GameObject("(assets)") { hidden = true, active = false };
            go.transform.SetParent(assets.transform, false);
            return obj;
        }

        public static void Wait(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.FrameLength);
            for (int i = 0; i < frames && !Engine.quitRequested; i++) { Engine.Frame(); }
        }

        /// <summary>Runs the frames that the queued input takes.</summary>
        private static void Play()
        {
            while (Input.Busy && !Engine.quitRequested) { Engine.Frame(); }
        }

        public static void Tap(float x, float y)
        {
            Input.Enqueue(new Vector2(x, y));
            Input.Enqueue(null);
            Play();
        }

        /// <summary>A touch held down through the points, a few frames between each, then lifted.</summary>
        public static void Draw(params Vector2[] points)
        {
            Input.Enqueue(points[0]);
            for (int i = 1; i < points.Length; i++)
            {
                for (int step = 1; step <= 3; step++) { Input.Enqueue(points[i - 1] + (points[i] - points[i - 1]) * (step / 3f)); }
            }
            Input.Enqueue(null);
            Play();
        }

        public static void Key(KeyCode key)
        {
            Input.Enqueue(null, key);
            Input.Enqueue(null);
            Play();
        }

        /// <summary>Ends the run as the player does on quit: every object gets OnDisable and OnDestroy, PlayerPrefs are saved.</summary>
        public static void Quit()
        {
            EndObjects();
            PlayerPrefs.Save();
        }

        private static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

        /// <summary>
        /// Presses the active button (or toggle) whose GameObject is NAME, or whose path ends with NAME (A/B);
        /// NAME#N is the N-th of them, as clones share a name.
        /// </summary>
        public static bool Click(string name)
        {
            int hash = name.LastIndexOf('#'), nth;
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), NumberStyles.None, CultureInfo.InvariantCulture, out nth) && nth > 0) { name = name.Substring(0, hash); } else { nth = 1; }
            Selectable target = Engine.AllObjects().Where(g => g.activeInHierarchy && !g.transform.root.gameObject.hidden)
                .Select(g => (Selectable)g.GetComponent<Button>() ?? g.GetComponent<Toggle>()).Where(b => b != null && b.isActiveAndEnabled)
                .Where(b => b.name == name || PathOf(b.transform) == name || PathOf(b.transform).EndsWith("/" + name)).Skip(nth - 1).FirstOrDefault();
            if (target == null) { return false; }
            try
            {
                if (target is Button button) { button.Press(); } else { ((Toggle)target).Press(); }
            }
            catch (Exception e)
            {
                // the event system logs what a click's handler throws, and the game goes on
                Debug.LogException(e);
            }
            Engine.Frame();
            return true;
        }

        /// <summary>The loaded scenes and their active objects, with texts, image colours, buttons and values.</summary>
        public static string Screen()
        {
            StringBuilder text = new StringBuilder();
            foreach (SceneData scene in SceneManager.Loaded.Select(s => s.data).Append(SceneManager.DontDestroyData))
            {
                GameObject[] roots = new Scene(scene).GetRootGameObjects();
                if (scene == SceneManager.DontDestroyData && roots.Length == 0) { continue; }
                text.AppendLine("Scene " + scene.name);
                foreach (GameObject root in roots) { Describe(root.transform, 1, text); }
            }
            return text.ToString();
        }

        private static string F(float v) { return v.ToString("0.##", CultureInfo.InvariantCulture); }

        private static void Describe(Transform t, int depth, StringBuilder text)
        {
            if (!t.gameObject.activeSelf) { return; }
            List<string> parts = new List<string>();
            foreach (Component c in t.gameObject.components)
            {
                if (c is Behaviour b && !b.enabled) { continue; }
                switch (c)
                {
                    case Text label: parts.Add("text \"" + label.text + "\""); break;
                    case Image image:
                        parts.Add("image" + (image.sprite != null ? " " + image.sprite.name : "") + " alpha " + F(image.color.a) + (image.fillAmount < 1f ? " fill " + F(image.fillAmount) : ""));
                        break;
                    case Button button: parts.Add(button.interactable ? "button" : "button (off)"); break;
                    case Toggle toggle: parts.Add("toggle " + (toggle.isOn ? "on" : "off")); break;
                    case Slider slider: parts.Add("slider " + F(slider.value)); break;
                    case AudioSource audio: if (audio.isPlaying && audio.clip != null) { parts.Add("playing " + audio.clip.name); } break;
                    case Renderer renderer:
                        parts.Add("at " + F(t.localPosition.x) + "," + F(t.localPosition.y) + "," + F(t.localPosition.z));
                        if (!ReferenceEquals(renderer.sharedMaterial, null)) { parts.Add("texture offset " + F(renderer.sharedMaterial.mainTextureOffset.x) + "," + F(renderer.sharedMaterial.mainTextureOffset.y)); }
                        break;
                }
            }
            // a UI object turned in the screen's plane (degrees, counter-clockwise): an arrow's way
            float turn = (Mathf.Round(t.localEulerAngles.z) + 180f) % 360f - 180f;
            if (turn != 0f && t.GetComponentInParent<Canvas>() != null) { parts.Add("turned " + F(turn)); }
            text.Append(new string(' ', depth * 2)).Append(t.name);
            if (parts.Count > 0) { text.Append(" [").Append(string.Join(", ", parts)).Append(']'); }
            text.AppendLine();
            foreach (Transform child in t.children.ToArray()) { Describe(child, depth + 1, text); }
        }
    }
}
