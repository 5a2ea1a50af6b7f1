/*
 * Wraps one AudioSource for cutscenes and tags it with an ID and an audio type. Play, FadeIn and
 * FadeOut first set the volume to the audio player's master volume. They then check whether music
 * or sound effects are enabled, and do nothing when the matching channel is off.
 */
using Common.Utils;
using UnityEngine;

namespace Garrovio
{
	public class CinematicAudioClip : MonoBehaviour 
	{
		#region Serialized Variables
		[SerializeField] private string id;
		[SerializeField] private CinematicAudioType audioType;
		#endregion

		#region Local Variables
		private AudioSource audio;
		#endregion

		#region Properties
		public string ID
		{
			get{ return id; }
		}
		#endregion

		private void Start()
		{
			audio = base.GetComponent<AudioSource>();
			Assertion.AssertNotNull(audio, "Cinematic Audio Clip - " + id);
		}

		#region Public Functions
		public void Play()
		{
			if(!CheckIfPlay()) return;

			audio.Play();
		}

		/// <summary>
		/// Stop skips the enabled check, so a clip can be stopped even after its channel is turned
		/// off.
		/// </summary>
		public void Stop()
		{
			audio.Stop();
		}

		public void FadeIn()
		{
			if(!CheckIfPlay()) return;

			audio.Play();
			Factory.Get<AudioPlayer>().FadeIn(audio, null, 0f);
		}

		public void FadeOut()
		{
			if(!CheckIfPlay()) return;

			Factory.Get<AudioPlayer>().FadeOut(audio, delegate() {
				audio.Stop();
			});
		}
		#endregion

		#region Local Functions
		private bool CheckIfPlay()
		{
			audio.volume = Factory.Get<AudioPlayer>().MasterVolume;

			switch(audioType)
			{
			case CinematicAudioType.BGM:
				return Factory.Get<AudioPlayer>().IsBGMEnabled;

			case CinematicAudioType.SFX:
			case CinematicAudioType.VOICE:
				return Factory.Get<AudioPlayer>().IsSFXEnabled;
			}
			return true;
		}
		#endregion
	}
}
