/*
 * Wraps S88Scene's coroutine-based scene loading in promises. Each method creates a Deferred and
 * starts the matching load coroutine on the given scene, handing the Deferred to it. It then
 * returns the Deferred's promise without waiting for the coroutine to finish, so callers chain on
 * that promise.
 */
namespace Garneto
{
    using UnityEngine;
    using uPromise;

    public static class S88SceneExtensions
    {
        /// <summary>
        /// The coroutine runs on the passed scene object, so it stops if that object is destroyed
        /// or its GameObject is deactivated mid-load.
        /// </summary>
        public static Promise LoadPromise<T>(this S88Scene scene, EScene eScene)
            where T : S88Scene
        {
            Debug.LogFormat("[GARNETO] S88SceneExtensions::LoadPromise SceneType:{0} Scene:{1}\n", typeof(T), eScene);
            var d = new Deferred();
            scene.StartCoroutine(scene.LoadSceneAsync<T>(d, eScene));
            return d.Promise;
        }

        /// <summary>
        /// This overload picks the scene by name rather than by EScene value.
        /// </summary>
        public static Promise LoadPromise<T>(this S88Scene scene, string sScenee)
            where T : S88Scene
        {
            Debug.LogFormat("[GARNETO] S88SceneExtensions::LoadPromise SceneType:{0} Scene:{1}\n", typeof(T), sScenee);
            var d = new Deferred();
            scene.StartCoroutine(scene.LoadSceneAsync<T>(d, sScenee));
            return d.Promise;
        }

        /// <summary>
        /// This is the same as LoadPromise but calls LoadAdditiveSceneAsync instead.
        /// </summary>
        public static Promise LoadAdditivePromise<T>(this S88Scene scene, EScene eScene)
            where T : S88Scene
        {
            Debug.LogFormat("[GARNETO] S88SceneExtensions::LoadAdditivePromise SceneType:{0} Scene:{1}\n", typeof(T), eScene);
            var d = new Deferred();
            scene.StartCoroutine(scene.LoadAdditiveSceneAsync<T>(d, eScene));
            return d.Promise;
        }

        public static Promise LoadAdditivePromise<T>(this S88Scene scene, string sScenee)
            where T : S88Scene
        {
            Debug.LogFormat("[GARNETO] S88SceneExtensions::LoadAdditivePromise SceneType:{0} Scene:{1}\n", typeof(T), sScenee);
            var d = new Deferred();
            scene.StartCoroutine(scene.LoadAdditiveSceneAsync<T>(d, sScenee));
            return d.Promise;
        }


    }
}
