/*
 * Shows one pop-up at a time by loading a scene named after its `Popup` value, taking that scene's
 * single root object and parenting it under this scene's canvas. Loaded objects are cached in
 * `popUps`, so showing the same pop-up again only reactivates it. `popUp` holds the last requested
 * value, which `IsLoaded` and `GetPopUp` read. `Hide` destroys every cached object and unloads the
 * collection scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Common.Utils;
using Garrovio.Data;
using UniRx;
using uPromise;
using Common.Tweener;
using Common.AnimTools;
using Common.Extensions;

namespace Garneto
{
	public class PopUpCollectionRoot : S88Scene
	{
		[SerializeField]
		private Popup popUp;

		[SerializeField]
		private PopUps popUps;

		[SerializeField]
		private List<Image> fadeImages;

		protected override void Awake ()
		{
			sceneType = EScene.PopUpCollection;
			base.Awake ();
			Assertion.AssertNotNull(popUps);
		}

		protected override void Start () 
		{
			base.Start();
			// Only a value other than `Popup.None` in the session data opens a pop-up on start.
			Popup popUp = Factory.Get<SessionData>().CurrentPopUpEnum;
			if (popUp != Popup.None) {
				Show (popUp);
			}
		}

		protected override void OnEnable ()
		{
			base.OnEnable();
		}

		protected override void OnDisable ()
		{
			base.OnDisable ();
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
		}

		/// <summary>
		/// The end-of-frame wait runs first, so the cache check happens at least one frame after
		/// the request; `deferred` is resolved on both the cached path and the load path.
		/// </summary>
		private IEnumerator Load (Popup popUp, Deferred deferred = null)
		{
			yield return new WaitForEndOfFrame ();
			if (popUps.ContainsKey(popUp)) {
				if (popUps[popUp] != null)
				{
					popUps[popUp].SetActive(true);
					if (deferred != null) { deferred.Resolve(); }
					yield break;
				}
				else
				{
					// An entry that compares equal to null (for example, a destroyed object) is
					// dropped, so the pop-up is loaded again below.
					popUps.Remove(popUp);
				}
			}

			string popUpScene = popUp.ToString();
			AsyncOperation operation = SceneManager.LoadSceneAsync(popUpScene, LoadSceneMode.Additive);
			yield return operation;
			yield return new WaitForEndOfFrame ();
			Transform root = canvas.transform;
			Scene loadedScene = SceneManager.GetSceneByName(popUpScene);
			GameObject[] objects = loadedScene.GetRootGameObjects();
			// The pop-up scene must hold exactly one root object.
			Assertion.Assert(objects.Length == 1);
			GameObject obj = objects[0];
			// Parenting to the canvas moves the object into this scene, so the object survives the
			// unload below.
			obj.transform.SetParent(root);
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			obj.SetActive(true);
			popUps[popUp] = obj;
			SceneManager.UnloadScene (popUpScene);
			if (deferred != null)
			{
				deferred.Resolve();
			}
		}

		public bool IsLoaded(Popup popUp)
		{
			// This compares against the last requested pop-up, not against what has finished
			// loading.
			return this.popUp == popUp;
		}

		public void Show (Popup popUp)
		{
			this.popUp = popUp;

			// Blockers draw at order 15 and every other pop-up at 3, so blockers cover the rest.
			if (popUp == Popup.InternetBlocker || popUp == Popup.VersionBlocker) {
				canvas.sortingOrder = 15;	
			} else {
				canvas.sortingOrder = 3;	
			}
			
			StartCoroutine (Load (popUp));
		}

		public Promise ShowPromise (Popup popUp)
		{
			// Unlike `Show`, this keeps the canvas sorting order from the previous call.
			this.popUp = popUp;
			Deferred deferred = new Deferred();
			StartCoroutine (Load (popUp, deferred));
			return deferred.Promise;
		}

		public void Hide ()
		{
			foreach(KeyValuePair<Popup, GameObject> pair in popUps)
			{
				GameObject obj = pair.Value;
				Destroy(obj);
			}
			popUps.Clear();	
			S88Scene.UnloadScene (EScene.PopUpCollection);
		}

		public T GetPopUp<T> ()
		{
			// This looks up the last requested pop-up, so its object is only there once its `Load`
			// has stored it.
			return popUps[popUp].GetComponent<T> ();
		}

		public bool HasPopUp (Popup popUp)
		{
			return popUps.ContainsKey (popUp);
		}
	}
}
