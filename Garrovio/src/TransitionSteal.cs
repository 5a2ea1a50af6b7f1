/*
 * Steal transition. StartCoroutine runs up to the first wait at once, so fadeInBG fires before the
 * ModeTransition2 sound.
 */
using UnityEngine;
using System.Collections;

public class TransitionSteal : TransitionAnimation 
{
	#region Transition Flow
	
	public override void Initialize() 
	{
		animationType = TransitionAnimationType.STEAL;
		base.Initialize();
	}
	
	public override void Play()
	{
		StartCoroutine(PlaySequence());
		Common.Utils.Factory.Get<AudioPlayer>().PlaySFX(SFX.ModeTransition2, 1f);
	}
	
	/// <summary>
	/// Timeline: fade-in at 0, startULSpeedLines at 0.15 s, animation shown at 0.35 s, speed lines
	/// ended at 0.8 s, animation hidden at 0.95 s, then end event and fade-out at 1.15 s.
	/// </summary>
	private IEnumerator PlaySequence()
	{
		currentState = State.PLAYING;
		
		fadeInBG(this);

		yield return new WaitForSeconds(0.15f);

		startULSpeedLines(this);

		yield return new WaitForSeconds(0.2f);
		
		mainAnimation.gameObject.SetActive(true);
		mainAnimation.SetTrigger(ANIM_MAINPLAY);

		yield return new WaitForSeconds(0.45f);
		
		endSpeedLines(this);

		yield return new WaitForSeconds(0.15f);

		mainAnimation.gameObject.SetActive(false);

		yield return new WaitForSeconds(0.2f);

		animationEndEvent(this);
		fadeOutBG(this);
	}
	
	#endregion
}
