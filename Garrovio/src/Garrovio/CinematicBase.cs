/*
 * Drives a cutscene animator: each cinematic-next signal fires its "Next" trigger. Setup waits for
 * the end of the first frame, then stops background music and hides the preloader.
 */
using UnityEngine;
using System.Collections;
using Common.Signal;

namespace Garrovio
{
	public class CinematicBase : MonoBehaviour 
	{
		private const string ON_ANIM_NEXT = "Next";

		#region Serialized Variables
		[SerializeField] private Animator animator;
		#endregion

		private void Start()
		{
			base.StartCoroutine( Initialize() );
		}

		private IEnumerator Initialize()
		{
			GameSignals.OnCinematicNext.AddListener(OnNext);

			yield return new WaitForEndOfFrame();

			Common.Utils.Factory.Get<AudioPlayer>().StopBGM();

			Garrovio.Kernel.Preloader preloader = Garneto.S88Scene.GetScene<Garrovio.Kernel.Preloader>(EScene.Preloader);
			preloader.Hide(null);
		}

		private void OnDestroy()
		{
			// This pairs with the AddListener in Initialize, so later signals no longer reach this
			// destroyed object.
			GameSignals.OnCinematicNext.RemoveListener(OnNext);
		}

		#region Local Functions
		private void OnNext(ISignalParameters parameters)
		{
			animator.SetTrigger(ON_ANIM_NEXT);
		}
		#endregion
	}
}
