/*
 * Block transition. StartCoroutine runs the sequence up to its first wait immediately, so fadeInBG
 * fires before the sound starts.
 */
using UnityEngine;
using System.Collections;

public class TransitionBlock : TransitionAnimation 
{
	#region Transition Flow
	
	public override void Initialize() 
	{
		animationType = TransitionAnimationType.BLOCK;
		base.Initialize();
	}
	
	public override void Play()
	{
		StartCoroutine(PlaySequence());
		Common.Utils.Factory.Get<AudioPlayer>().PlaySFX(SFX.ModeTransition1, 1f);
	}
	
	/// <summary>
	/// Timeline: background fade-in at 0, startURSpeedLines at 0.15 s, main animation shown and
	/// triggered at 0.35 s, hidden with speed lines ended at 0.8 s, then end event and fade-out at
	/// 1.0 s.
	/// </summary>
	private IEnumerator PlaySequence()
	{
		currentState = State.PLAYING;
		
		fadeInBG(this);

		yield return new WaitForSeconds(0.15f);

		startURSpeedLines(this);

		yield return new WaitForSeconds(0.2f);
		
		mainAnimation.gameObject.SetActive(true);
		mainAnimation.SetTrigger(ANIM_MAINPLAY);
		
		yield return new WaitForSeconds(0.45f);

		mainAnimation.gameObject.SetActive(false);

		endSpeedLines(this);

		yield return new WaitForSeconds(0.2f);

		animationEndEvent(this);
		fadeOutBG(this);
	}
	
	#endregion
}
