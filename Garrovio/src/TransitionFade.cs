/*
 * Sets the fade type and INACTIVE state without touching the main animator; Play does nothing.
 */
using UnityEngine;

public class TransitionFade : TransitionAnimation 
{
	#region Transition Flow
	
	public override void Initialize() 
	{
		animationType = TransitionAnimationType.FADE;
		currentState = State.INACTIVE;
	}
	
	public override void Play()
	{
		// DO NOTHING :D
	}
	
	#endregion
}
