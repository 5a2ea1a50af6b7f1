/*
 * Base of every scene root. A root keeps its canvas and its scene type, handles the buttons of its scene
 * (a pressed button sends ON_CLICKED_BUTTON with its EButtonType under "ButtonType"), and loads and unloads
 * scenes by their EScene name. GetScene finds a live root by its scene type, else by the scene it stands in.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

using Common.Signal;
using uPromise;

namespace Garneto
{
    public class S88Scene : MonoBehaviour
    {
        private static readonly List<S88Scene> scenes = new List<S88Scene>();

        [SerializeField]
        protected Canvas canvas;

        protected EScene sceneType;

        private readonly Dictionary<EButtonType, Action<ISignalParameters>> buttonHandlers = new Dictionary<EButtonType, Action<ISignalParameters>>();

        protected virtual void Awake()
        {
            scenes.Add(this);
            S88Signals.ON_CLICKED_BUTTON.AddListener(OnClickedButton);
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
            scenes.Remove(this);
            S88Signals.ON_CLICKED_BUTTON.RemoveListener(OnClickedButton);
        }

        protected void AddButtonHandler(EButtonType button, Action<ISignalParameters> handler)
        {
            buttonHandlers[button] = handler;
        }

        private void OnClickedButton(ISignalParameters parameters)
        {
            Action<ISignalParameters> handler;
            if (isActiveAndEnabled && buttonHandlers.TryGetValue((EButtonType)parameters.GetParameter("ButtonType"), out handler))
            {
                handler(parameters);
            }
        }

        public static T GetScene<T>(EScene scene) where T : S88Scene
        {
            T root = (T)scenes.Find(s => s is T && s.sceneType == scene);
            return root != null ? root : (T)scenes.Find(s => s is T && s.gameObject.scene.name == scene.ToString());
        }

        public static bool HasScene<T>(EScene scene) where T : S88Scene
        {
            return GetScene<T>(scene) != null;
        }

        public static bool IsLoaded(EScene scene)
        {
            return SceneManager.GetSceneByName(scene.ToString()).isLoaded || scenes.Exists(s => s.sceneType == scene);
        }

        public static void UnloadScene(EScene scene)
        {
            SceneManager.UnloadScene(scene.ToString());
        }

        public static void LoadAdditive<T>(EScene scene) where T : S88Scene
        {
            SceneManager.LoadScene(scene.ToString(), LoadSceneMode.Additive);
        }

        /// <summary>Replaces this root's scene with the given one; the System scene stays.</summary>
        protected void LoadScene<T>(EScene scene) where T : S88Scene
        {
            SceneManager.LoadScene(scene.ToString(), LoadSceneMode.Additive);
            SceneManager.UnloadScene(gameObject.scene);
        }

        protected void LoadSceneAdditive<T>(EScene scene) where T : S88Scene
        {
            LoadAdditive<T>(scene);
        }

        public IEnumerator LoadSceneAsync<T>(Deferred deferred, EScene scene) where T : S88Scene
        {
            return LoadSceneAsync<T>(deferred, scene.ToString());
        }

        public IEnumerator LoadSceneAsync<T>(Deferred deferred, string scene) where T : S88Scene
        {
            yield return SceneManager.LoadSceneAsync(scene, LoadSceneMode.Single);
            deferred.Resolve();
        }

        public IEnumerator LoadAdditiveSceneAsync<T>(Deferred deferred, EScene scene) where T : S88Scene
        {
            return LoadAdditiveSceneAsync<T>(deferred, scene.ToString());
        }

        /// <summary>Loads the scene on top of the others, unless it is loaded already, then resolves.</summary>
        public IEnumerator LoadAdditiveSceneAsync<T>(Deferred deferred, string scene) where T : S88Scene
        {
            if (!SceneManager.GetSceneByName(scene).isLoaded)
            {
                yield return SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
            }
            deferred.Resolve();
        }
    }
}
