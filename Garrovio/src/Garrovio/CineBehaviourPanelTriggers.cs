/*
 * Animator state behaviour that overrides nothing and so adds no behaviour.
 */
using UnityEngine;

namespace Garrovio
{
	public class CineBehaviourPanelTriggers : StateMachineBehaviour 
	{

	}
}
