/*
 * On Awake, registers each mapped character with the VNRoot scene and moves it into the Unity
 * scene named after EScene.VisualNovel; MoveCharacters hands every pair to a caller's action.
 */
using Garneto;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ReferenceObjects : MonoBehaviour {
    [SerializeField]
	private GameObjectsMap map;
    [SerializeField]
	private EScene targetScene = EScene.VisualNovel;

	void Awake () {
        var scene = S88Scene.GetScene<VNRoot>(targetScene);
		// The Unity scene is looked up by the name of EScene.VisualNovel, whatever targetScene
		// holds.
		var sceneName = EScene.VisualNovel.ToString ();
		var unityScene = SceneManager.GetSceneByName (sceneName);
		foreach (var pair in map) {
			scene.AddCharacterAction (pair.Key, pair.Value);
			SceneManager.MoveGameObjectToScene (pair.Value, unityScene);
		}
	}

	public void MoveCharacters(Action<string, GameObject> move) {
		foreach (var pair in map) {
			move (pair.Key, pair.Value);
		}
	}
}
