/*
 * Plays cutscene audio by clip ID. It keeps one looping music track, plus a group of clips for the
 * current segment that SkipSegment stops together.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Garrovio
{
	public class CinematicAnimatorTriggers : MonoBehaviour 
	{
		[SerializeField] private CinematicAudioClip[] audioClips;

		private Dictionary<string, CinematicAudioClip> audioList;
		private List<CinematicAudioClip> activeGroupAudio;

		private CinematicAudioClip activeLoopingBGM;

		private void Start()
		{
			// The lookup is built in Start, so the public calls need Start to have run first. A
			// duplicate clip ID makes Add throw, and an unknown name passed to any call throws
			// from the indexer.
			audioList = new Dictionary<string, CinematicAudioClip>();
			foreach(CinematicAudioClip clip in audioClips)
			{
				audioList.Add(clip.ID, clip);
			}
			activeGroupAudio = new List<CinematicAudioClip>();
		}

		private void OnDestroy()
		{
			audioList.Clear();
			activeGroupAudio.Clear();
		}

		#region Public Functions
		public void PlayLoopingBGM(string name)
		{
			// Only one looping track is tracked, so the previous one fades out as the new one
			// fades in.
			if(activeLoopingBGM != null)
			{
				activeLoopingBGM.FadeOut();
			}

			audioList[name].FadeIn();
			activeLoopingBGM = audioList[name];
		}

		public void PlayOneOffBGM(string name)
		{
			audioList[name].Play();
		}

		public void PlayClip(string name)
		{
			audioList[name].Play();
			activeGroupAudio.Add( audioList[name] );
		}

		/// <summary>
		/// Only clips started through PlayClip since the last clear are stopped. Music started with
		/// PlayOneOffBGM keeps playing.
		/// </summary>
		public void SkipSegment()
		{
			foreach(CinematicAudioClip clip in activeGroupAudio)
			{
				clip.Stop();
			}
			ClearSegment();
		}

		public void ClearSegment()
		{
			activeGroupAudio.Clear();
		}
		#endregion
	}
}
