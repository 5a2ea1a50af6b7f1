/*
 * Dunk transition. Play starts a timed coroutine and then a sound; the coroutine reaches fadeInBG
 * first.
 */
using UnityEngine;
using System.Collections;

public class TransitionDunk : TransitionAnimation 
{
	public const float TOTAL_TIME = 1.1f;

	#region Transition Flow
	
	public override void Initialize() 
	{
		animationType = TransitionAnimationType.DUNK;
		base.Initialize();
	}
	
	public override void Play()
	{
		StartCoroutine(PlaySequence());
		Common.Utils.Factory.Get<AudioPlayer>().PlaySFX(SFX.ModeTransition1, 1f);
	}
	
	/// <summary>
	/// Timeline: fade-in at 0, startURSpeedLines at 0.15 s, animation shown at 0.35 s, speed lines
	/// ended at 0.75 s, and animation hidden at 1.1 s, the TOTAL_TIME value. The end event and
	/// fade-out follow at 1.3 s.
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
