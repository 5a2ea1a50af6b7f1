/*
 * Loads a dependency scene additively and moves the objects in its map under this transform, so
 * they stay after that scene is unloaded. It registers itself with Common.Utils.Factory for its
 * lifetime.
 */
using Garneto;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using uPromise;

public class ObjectContainer : MonoBehaviour {
	[SerializeField]
	private GameObjectsMap map;

	public GameObjectsMap Map => map;

	void Awake() {
		Common.Utils.Factory.Register<ObjectContainer> (this);
	}
		
	void Start () {
		
	}

	void OnDestroy() {
		Common.Utils.Factory.Clean<ObjectContainer> ();
	}

	/// <summary>
	/// The returned promise resolves when the coroutine has finished reparenting and unloading.
	/// </summary>
	public Promise LoadDependencyPromise(string sceneName) {
		var deferred = new Deferred ();
		StartCoroutine (LoadDependencies (deferred, sceneName));
		return deferred.Promise;
	}

	private IEnumerator LoadDependencies(Deferred deferred, string sceneName) {
		var operation = SceneManager.LoadSceneAsync (sceneName, LoadSceneMode.Additive);
		yield return operation;

		yield return new WaitForEndOfFrame ();

		// Change parents
		foreach (var pair in map) {
			// Reparenting moves each object into this container's scene, which keeps it alive when
			// the loaded scene is unloaded below.
			pair.Value.transform.SetParent (transform);
		}
		SceneManager.UnloadScene (sceneName);
		yield return new WaitForEndOfFrame ();
		deferred.Resolve ();
	}

	/// <summary>
	/// An existing key is overwritten.
	/// </summary>
	public void AddToPool(string key, GameObject poolObject) {
		map [key] = poolObject;
	}
}
