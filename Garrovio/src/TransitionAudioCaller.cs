/*
 * Forwards a sound effect to the factory's AudioPlayer; subclasses may override it.
 */
using UnityEngine;

public class TransitionAudioCaller : MonoBehaviour {

	public virtual void PlaySFX(SFX sfx)
	{
		Common.Utils.Factory.Get<AudioPlayer>().PlaySFX(sfx, 1f);
	}
}
