/*
 * Queues Left additively, Right additively, then Left as a single scene on the Preloader. It runs
 * fade-in, loading and fade-out one after another, logs the outcome, and destroys itself in
 * Finally.
 */
using Garrovio.Kernel; 
using System;
using Garneto;
using UnityEngine;
using UnityEngine.SceneManagement;
using uPromise;

public class PreloadTest : MonoBehaviour {
	void Start () {
		var preload = S88Scene.GetScene<Preloader>(EScene.Preloader);

		preload.LoadScene ("Left", LoadSceneMode.Additive);

		preload.LoadScene ("Right", LoadSceneMode.Additive);

		preload.LoadScene ("Left", LoadSceneMode.Single);
		Promise.AllSequentially (new Func<Promise>[] { preload.FadeInPromise, preload.LoadScenesPromise, preload.FadeOutPromise })
			.Then(_ => {
				Debug.LogErrorFormat("Then\n");
			}).Fail (_ => {
				Debug.LogErrorFormat("Fail\n");
			}).Finally (_ => {
				Debug.LogErrorFormat("Finally\n");
				Destroy(gameObject);
			});
	}
}
