/*
 * When the animator leaves the state this behaviour is on, it signals a cinematic exit and resumes
 * background music.
 */
using UnityEngine;

namespace Garneto
{
	public class CineBehaviourCloseOnExit : StateMachineBehaviour 
	{
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			S88Signals.ON_EXIT_CINEMATIC.Dispatch();
			Common.Utils.Factory.Get<Garrovio.AudioPlayer>().ResumeBGM();
		}
	}
}
