/*
 * On Awake, hands the serialized sprite to the VNRoot scene found through targetScene as its
 * background.
 */
using Garneto;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ReferencedSprite : MonoBehaviour {
    [SerializeField]
    private Sprite map;
    [SerializeField]
    private EScene targetScene = EScene.VisualNovel;

    void Awake () {
        var scene = S88Scene.GetScene<VNRoot>(targetScene);
		var sceneName = EScene.VisualNovel.ToString();
		var unityScene = SceneManager.GetSceneByName (sceneName);

		scene.SetBGSprite (map);
    }
}
