/*
 * Sad-masters transition. It uses no background or speed-line callbacks, so only animationEndEvent
 * has to be assigned.
 */
using UnityEngine;
using System.Collections;

public class TransitionSadMasters : TransitionAnimation {

	#region Transition Flow
	
	public override void Initialize() 
	{
		animationType = TransitionAnimationType.SAD_MASTERS;
		base.Initialize();
	}
	
	public override void Play()
	{
		StartCoroutine(PlaySequence());
	}
	
	/// <summary>
	/// Timeline: animation shown 0.15 s after Play, hidden at 2.05 s, when the end event is raised.
	/// </summary>
	private IEnumerator PlaySequence()
	{
		currentState = State.PLAYING;

		yield return new WaitForSeconds(0.15f);
		
		mainAnimation.gameObject.SetActive(true);
		mainAnimation.SetTrigger(ANIM_MAINPLAY);
		
		yield return new WaitForSeconds(1.9f);
		
		mainAnimation.gameObject.SetActive(false);
		animationEndEvent(this);
	}
	
	#endregion
}
