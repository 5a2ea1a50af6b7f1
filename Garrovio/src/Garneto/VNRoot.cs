/*
 * Acts as the scene root for the cutscene: it puts its canvas on the system camera and loads the
 * additive scenes a cutscene needs. Each Promise method runs a coroutine that reads VNManager's
 * RetrievedData, loads and unloads additive scenes named in it, and resolves when done. The
 * character actions and background sprite held here are then read by VNManager through
 * CharacterActions and SetBG.
 */
using System.Collections;
using UnityEngine;
using uPromise;
using UnityEngine.SceneManagement;
using Garrovio;
using Common.Query;

namespace Garneto
{
    public class VNRoot : S88Scene
    {
        [SerializeField]
        private VNManager vnManager;

        [SerializeField]
        private Transform container;
        [SerializeField]
        private GameObjectsMap characterActions;
        [SerializeField]
        private Sprite bgCollection;

        public GameObjectsMap CharacterActions
        {
            get
            {
                return characterActions;
            }
        }

        public Sprite BGCollection
        {
            get
            {
                return bgCollection;
            }
        }

        /// <summary>
        /// Canvas setup and sceneType are set before base.Awake runs.
        /// </summary>
        protected override void Awake()
        {
            Assertion.AssertNotNull(canvas);
            Assertion.AssertNotNull(vnManager);

            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = QuerySystem.Query<Camera>("SystemCamera");

            sceneType = EScene.VisualNovel;

            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Uses indexer assignment, so a repeated key replaces the earlier action instead of
        /// throwing.
        /// </summary>
        public void AddCharacterAction(string key, GameObject action)
        {
            characterActions[key] = action;
        }

        public void SetBGSprite(Sprite spriteBG)
        {
            bgCollection = spriteBG;
        }

        /// <summary>
        /// The promise resolves once every character scene has been loaded and unloaded;
        /// VNManager.StartVN depends on this having finished.
        /// </summary>
        public Promise LoadCharacterActionsPromise()
        {
            Deferred deferred = new Deferred();
            StartCoroutine(LoadCharacterActions(deferred));
            return deferred.Promise;
        }

        public Promise LoadVNBackgroundPromise()
        {
            Deferred deferred = new Deferred();
            StartCoroutine(LoadVNBackground(deferred));
            return deferred.Promise;
        }

        /// <summary>
        /// The end-of-frame wait delays reading RetrievedData, which VNManager sets in its Start.
        /// Each pass loads and unloads one scene named in segmentCharacters. It then moves every
        /// entry in characterActions, including ones from earlier passes, under container at the
        /// local origin with unit scale.
        /// </summary>
        private IEnumerator LoadCharacterActions(Deferred deferred)
        {
            yield return new WaitForEndOfFrame();
            RetrieveCutSceneData retrieveedData = vnManager.RetrievedData;
            int len = retrieveedData.charactersPosition.Length;

            for (int i = 0; i < len; i++)
            {
                string characterScene = retrieveedData.segmentCharacters[i];
                AsyncOperation operation = SceneManager.LoadSceneAsync(characterScene, LoadSceneMode.Additive);
                yield return operation;
                yield return new WaitForEndOfFrame();
                SceneManager.UnloadScene(characterScene);
                foreach (var pair in characterActions)
                {
                    pair.Value.transform.SetParent(container);
                    pair.Value.transform.localPosition = Vector3.zero;
                    pair.Value.transform.localScale = Vector3.one;
                }
                yield return new WaitForEndOfFrame();
            }
            deferred.Resolve();
        }

        private IEnumerator LoadVNBackground(Deferred deferred)
        {
            yield return new WaitForEndOfFrame();
            RetrieveCutSceneData retrieveedData = vnManager.RetrievedData;

            string bgName = retrieveedData.segmentBG;

            if (bgName != "NO_BG")
            {
                AsyncOperation operation = SceneManager.LoadSceneAsync(bgName, LoadSceneMode.Additive);
                yield return operation;
                yield return new WaitForEndOfFrame();
                SceneManager.UnloadScene(bgName);
            }
            // bgCollection is read after the load, so a sprite given to SetBGSprite during it is
            // what VNManager receives.
            vnManager.SetBG(bgCollection);
            yield return new WaitForEndOfFrame();
            deferred.Resolve();
        }

    }

}
