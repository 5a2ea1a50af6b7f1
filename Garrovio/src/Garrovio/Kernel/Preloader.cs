/*
 * Runs the loading screen: it pulls a random background image from its own scene, fades the screen
 * images in and out, and loads scenes additively while reporting progress through
 * `GameSignals.OnUpdateLoadingInfo`. Scenes to load wait in the serialized `scenes` queue, filled
 * by `LoadScene` and drained by `LoadScenesPromise`. Each public step returns a promise resolved
 * by a coroutine or a `CoroutineHelper` wait. `DisplayLoading` assigns `loadingImage`, which
 * `Show` needs. `Hide` destroys that image, so the next fade-in needs `DisplayLoading` again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using UniRx;
using uPromise;
using Common.Tweener;
using Common.AnimTools;
using Common.Extensions;
using Common.Utils;
using Garneto;
using Garrovio.Data;

namespace Garrovio.Kernel
{
	/// <summary>
	/// One queued scene load: the scene name and the mode it loads with.
	/// </summary>
	[Serializable]
	public class LoadSceneCommand 
	{
		public string Name;
		public LoadSceneMode Mode;
	}

	public class Preloader : S88Scene, IPreloader
	{
		public const string FORMAT 	= "{0}{1}";
		public const string LOADING	= "Loading";
		public const string DOT		= ".";
		public const float IN_DURATION = 0.5f;
		public const float OUT_DURATION = 0.5f;
		public const float FIXED_DELTA = 0.01656668f;

		[SerializeField]
		private float progress;
		[SerializeField]
		private bool isLoading;

		[SerializeField]
		private bool hide;

		[SerializeField]
		private Transform container;

		[SerializeField]
		private List<Image> images;

		[SerializeField]
		private Image loadingImage;

		[SerializeField]
		private Text loading;
		[SerializeField]
		private Text info;

		[SerializeField]
		private FloatReactiveProperty normalizedProgress;
		/// <summary>
		/// This is the command most recently started by the queue loader.
		/// </summary>
		[SerializeField]
		private LoadSceneCommand scene;
		/// <summary>
		/// This is the pending queue; it is consumed from the front by the command loader and
		/// pruned by name by the string loader.
		/// </summary>
		[SerializeField]
		private List<LoadSceneCommand> scenes;
		private int loadedIndex;

		/// <summary>
		/// Enum names used as scene names; one is picked at random per `DisplayLoading`.
		/// </summary>
		private List<LoadingImages> loadingImageList 
				= new List<LoadingImages> { LoadingImages.Loading001, LoadingImages.Loading002, LoadingImages.Loading003, LoadingImages.Loading004 };

		public float Progress
		{
			get { return progress; }
		}

		public bool IsLoading
		{
			get { return isLoading; }
		}

		protected override void Awake ()
		{
			base.Awake();

			Assertion.AssertNotNull( container );
			Assertion.Assert( images.Count > 0 );
			Assertion.AssertNotNull( loading );
			Assertion.AssertNotNull( info );

			loading.gameObject.SetActive ( false );
			info.gameObject.SetActive ( false );
		}

		protected override void OnEnable ()
		{
			base.OnEnable();
			GameSignals.OnUpdateLoadingInfo.AddListener( OnUpdateLoadingInfo );
		}

		protected override void OnDisable ()
		{
			base.OnDisable();
			GameSignals.OnUpdateLoadingInfo.RemoveListener( OnUpdateLoadingInfo );
		}

		private void LateUpdate ()
		{
		}

		private void OnUpdateLoadingInfo (ISignalParameters parameters)
		{
			// Both values arrive as strings, because the loaders add the progress already
			// formatted with `"n2"`.
			string load 	= (string)parameters.GetParameter ("Load");
			string progress = (string)parameters.GetParameter ("LoadingProgress");
			info.text = string.Format("Scene:{0}  Progress:{1}", load, progress);
		}

		public Promise DisplayLoading ()
		{
			isLoading = true;
			images[0].gameObject.SetActive ( true );
			Deferred deferred = new Deferred ();
			StartCoroutine ( LoadBackground( deferred ) );
			return deferred.Promise;
		}

		public Promise FadeInPromise ()
		{
			Deferred deferred = new Deferred ();
			StartCoroutine ( FadeIn ( deferred ) );
			return deferred.Promise;
		}

		public Promise LoadScenesPromise ()
		{
			Deferred deferred = new Deferred ();
			StartCoroutine ( Load( deferred, scenes.ToArray() ) );
			return deferred.Promise;
		}

		public Promise LoadPromise (string scene)
		{
			Deferred deferred = new Deferred ();
			StartCoroutine ( Load( deferred, scene ) );
			return deferred.Promise;
		}

		public Promise FadeOutPromise ()
		{
			Deferred deferred = new Deferred ();
			StartCoroutine ( FadeOut ( deferred ) );
			return deferred.Promise;
		}

		/// <summary>
		/// This loads each named scene additively in order and dispatches progress once per frame
		/// until it is done. `deffered` resolves only after the last scene finishes.
		/// </summary>
		private IEnumerator Load (Deferred deffered, params string[] scenes)
		{
			Assertion.Assert (scenes.Length > 0);
			for (int i = 0; i <= scenes.Length - 1; ++i) 
			{
				// It drops any queued command with the same name, so a later `LoadScenesPromise`
				// won't load this scene twice.
				this.scenes.RemoveAll (s => s.Name == scenes[i]);
				AsyncOperation operation = SceneManager.LoadSceneAsync(scenes[i], LoadSceneMode.Additive);

				while (!operation.isDone) 
				{
					Signal signal = GameSignals.OnUpdateLoadingInfo;
					signal.ClearParameters();
					signal.AddParameter ("Load", scenes[i]);
					signal.AddParameter ("LoadingProgress", operation.progress.ToString ("n2"));
					signal.Dispatch ();
					yield return null;
				}
			}
			deffered.Resolve();
		}

		/// <summary>
		/// This loads queued commands in their own modes; progress is dispatched once before
		/// waiting, then once per two frames.
		/// </summary>
		private IEnumerator Load (Deferred deffered, params LoadSceneCommand[] scenes)
		{
			Assertion.Assert (scenes.Length > 0);
			for (int i = 0; i <= scenes.Length - 1; ++i) 
			{
				scene = scenes[i];
				// The caller passes a copy of the queue, so removing the head each step keeps the
				// live queue matched to what is still unloaded.
				this.scenes.RemoveAt (0);
				AsyncOperation operation = SceneManager.LoadSceneAsync(scenes[i].Name, scenes[i].Mode);

				Signal signal = GameSignals.OnUpdateLoadingInfo;
				signal.ClearParameters();
				signal.AddParameter ("Load", scenes[i].Name);
				signal.AddParameter ("LoadingProgress", operation.progress.ToString ("n2"));
				signal.Dispatch ();

				while (!operation.isDone) 
				{
					yield return null;
					signal.ClearParameters();
					signal.AddParameter ("Load", scenes[i].Name);
					signal.AddParameter ("LoadingProgress", operation.progress.ToString ("n2"));
					signal.Dispatch ();
					yield return null;
				}
			}
			deffered.Resolve();
		}

		private IEnumerator LoadBackground (Deferred deferred)
		{
			yield return null;
			// The background scene must also have a single root object, which is moved under
			// `container` before its scene is unloaded.
			string imageScene = loadingImageList.Random().ToString();
			AsyncOperation operation = SceneManager.LoadSceneAsync(imageScene, LoadSceneMode.Additive);
			yield return operation;
			Transform root = container;
			Scene loadedScene = SceneManager.GetSceneByName(imageScene);
			GameObject[] objects = loadedScene.GetRootGameObjects();
			Assertion.Assert(objects.Length == 1);
			GameObject obj = objects[0];
			obj.transform.SetParent(root);
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			obj.SetActive(true);
			// This image is the one `Show`, `Hide` and `SetImageColor` act on.
			loadingImage = obj.GetComponent<Image>();
			SceneManager.UnloadScene (imageScene);
			deferred.Resolve();
		}

		private IEnumerator FadeIn (Deferred deferred)
		{
			yield return null;
			Show(deferred);
		}

		private IEnumerator FadeOut (Deferred deferred)
		{
			yield return null;
			Hide(deferred);
		}

		/// <summary>
		/// Only the alpha of the given color is applied; every image keeps its own RGB.
		/// </summary>
		private Color32 SetImageColor
		{ 
			set
			{
				foreach( Image img in images )
				{
					Color32 color = (Color32)img.color;
					color.a = value.a;
					img.color = color;
				}
				if (loadingImage != null)
				{
					Color32 color = (Color32)loadingImage.color;
					color.a = value.a;
					loadingImage.color = color;
				}
			}
		}

		private string GetConnectingDots ()
		{	
			string dots = string.Empty;
			// This cycles 0 to 3 dots three steps per second; at 1.0 s, 3.0 % 4 gives 3 dots, and
			// at 1.5 s, 4.5 % 4 = 0.5 gives 0.
			int count = (int)(Time.timeSinceLevelLoad * 3f % 4);
			for (int i = 0; i < count; ++i) {
				dots += DOT;
			}
			return dots;	
		}
		
		public void Show (Deferred deferred = null)
		{
			Show( IN_DURATION, deferred );
		}

		/// <summary>
		/// `loadingImage` is used with no null check, so it must already be assigned. Alpha rises
		/// from 0 to 1, and `deferred` resolves when the timer reaches `duration`.
		/// </summary>
		public void Show (float duration, Deferred deferred = null)
		{
			loadingImage.gameObject.SetActive(true);
			gameObject.SetActive(true);
			SetImageColor = Color.clear;
			float timer = 0f;
			Color color = Color.black;
			Color colorLoadingImage = Color.white;

			Deferred def = deferred;
			Factory.Get<CoroutineHelper>().Wait(
							new ProcessCondition(() => {
							// The timer advances by a fixed step on each check rather than by real
							// time. For 0.5 s, 0.5 / 0.01656668 ≈ 30.2, so it ends on the 31st
							// check.
							timer += FIXED_DELTA;
							float currentTime = Mathf.Clamp( timer, 0, duration );
							float normalizedTime =  currentTime / duration;
							color.a = normalizedTime;
							colorLoadingImage.a = normalizedTime;
							SetImageColor = color;
							if( timer >= duration )
							{
								if (def != null)
								{
									def.Resolve();
								}
								return true;
							}
							return false; 
						}),
							new ProcessDelegate(() => {
								return;
							})
							);

		}

		public void Hide (Deferred deferred = null)
		{
			gameObject.SetActive(true);
			// The fade-out starts fully opaque and drops alpha by the same fixed step as `Show`.
			SetImageColor = Color.black;
			float timer = 0f;
			Color color = Color.black;
			Color colorLoadingImage = Color.white;
			Deferred def = deferred;
			Factory.Get<CoroutineHelper>().Wait( 
								() => { 
									// This is the reverse of `Show`: with the timer at 0.25, alpha
									// is 1 - 0.25 / 0.5 = 0.5.
									color.a = 1 - Mathf.Clamp( timer += ( FIXED_DELTA ), 0f, OUT_DURATION ) / OUT_DURATION;
									SetImageColor = color;
									if( timer >= OUT_DURATION )
									{
										if (def != null)
										{
											def.Resolve();
										}
										// `deferred` is resolved before the cleanup below, so its
										// callbacks run while the images are still active.
										isLoading = false;
										images[0].gameObject.SetActive ( false );
										if (loadingImage != null)
										{
											loadingImage.gameObject.SetActive(false);
											// After this, `loadingImage` compares equal to null,
											// and `Show` fails until `DisplayLoading` assigns a
											// new one.
											Destroy(loadingImage.gameObject);
										}
										return true; 
									} 
									return false;
								}  , 
								() => { 
									return;
								});
		}

		public void UpdateProgress (float progress)
		{
			this.progress = Mathf.Clamp01 (progress);
		}

		public void Unload ()
		{
			hide = true;
			// This unloads this preloader's own scene, named by `sceneType`.
			SceneManager.UnloadScene(sceneType.ToString ());
		}

		public void StartPreloader ()
		{

		}

		public void OnPreloaderCompleted (OnLoadHandler handler)
		{

		}

		public void LoadScene (string sceneName, LoadSceneMode sceneMode)
		{
			// The command is only queued here; `LoadScenesPromise` loads it.
			LoadSceneCommand lpsc = new LoadSceneCommand ();
			lpsc.Name = sceneName;
			lpsc.Mode = sceneMode;
			scenes.Add (lpsc);
		}
	}
}
