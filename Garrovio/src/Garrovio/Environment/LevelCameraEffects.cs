/*
 * Gives the level camera its feedback effects. Start subscribes PlayShake to the ball-count
 * deduction signal, which fires the Animator's Shake trigger, and OnDestroy removes that listener.
 * A red overlay object starts hidden and is shown or hidden on request.
 */
using UnityEngine;

namespace Garrovio.Environment
{	
	[RequireComponent(typeof(Animator))]
	public class LevelCameraEffects : MonoBehaviour
	{
		private const string ANIM_SHAKE = "Shake";
		
		[SerializeField] private GameObject redOverlay;

		private Animator animator;

		private void Start()
		{
			animator = GetComponent<Animator>();
			redOverlay.SetActive(false);

			GameSignals.OnDeductBallCount.AddListener (PlayShake);
		}

		private void OnDestroy()
		{
			GameSignals.OnDeductBallCount.RemoveListener (PlayShake);
		}

		public void PlayShake(Common.Signal.ISignalParameters parameters)
		{
			animator.SetTrigger(ANIM_SHAKE);
		}

		public void ShowRedOverlay()
		{
			redOverlay.SetActive(true);
		}

		public void HideRedOverlay()
		{
			redOverlay.SetActive(false);
		}
	}
}
