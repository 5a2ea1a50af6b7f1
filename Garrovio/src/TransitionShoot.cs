/*
 * Shoot transition driven by one coroutine. It uses startULSpeedLines and plays no sound.
 */
using UnityEngine;
using System.Collections;

public class TransitionShoot : TransitionAnimation 
{
	#region Transition Flow
	
	public override void Initialize() 
	{
		animationType = TransitionAnimationType.SHOOT;
		base.Initialize();
	}
	
	public override void Play()
	{
		StartCoroutine(PlaySequence());
	}
	
	/// <summary>
	/// Timeline: fade-in at 0, startULSpeedLines at 0.15 s, animation shown at 0.35 s, speed lines
	/// ended at 0.75 s, animation hidden at 1.1 s, then end event and fade-out at 1.3 s.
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
		
		yield return new WaitForSeconds(0.4f);
		
		endSpeedLines(this);

		yield return new WaitForSeconds(0.35f);
		
		mainAnimation.gameObject.SetActive(false);

		yield return new WaitForSeconds(0.2f);
		
		animationEndEvent(this);
		fadeOutBG(this);
	}
	
	#endregion
}
