/*
 * The game's sound: one music channel, one sound-effect channel and one looping ambience channel,
 * each an AudioSource on a child object. It registers itself with Factory for its lifetime and
 * obeys the session's toggles: a sound effect is skipped while SFX is off, and music pauses when
 * BGM is turned off and resumes when it is turned back on. Clips come from the SFX and BGM lists,
 * which scenes replace or extend (ImportAudioList, AddAudioList); a clip missing from them plays a
 * blank placeholder named after the value. Each sound that starts writes one log line.
 */
using System;
using System.Collections;
using UnityEngine;
using Common.Utils;
using Garrovio.Data;

namespace Garrovio
{
    public class AudioPlayer : MonoBehaviour
    {
        #region Serialized Variables
        [SerializeField] private AudioCollectionDictionary sfxList;
        [SerializeField] private AudioBGMDictionary bgmList;
        [SerializeField] private float masterVolume = 1f;

        /// <summary>
        /// Seconds a FadeIn or FadeOut takes.
        /// </summary>
        [SerializeField] private float fadeDuration = 1f;
        #endregion

        #region Local Variables
        private AudioSource bgmSource;
        private AudioSource sfxSource;
        private AudioSource ambienceSource;

        private BGM currentBgm;
        private bool hasBgm;
        private float bgmVolume = 1f;

        /// <summary>
        /// Whether the game wants the current music heard: set by PlayBgm and ResumeBGM, cleared by
        /// PauseBGM, StopBGM and the fade of PlaySFXFadeBgm. The BGM toggle decides whether it is.
        /// </summary>
        private bool bgmWanted;

        private bool bgmEnabled = true;
        private bool sfxEnabled = true;
        private Coroutine bgmFade;
        #endregion

        #region Properties
        public float MasterVolume
        {
            get { return masterVolume; }
        }

        /// <summary>
        /// The session's BGM toggle; on while no session is registered yet.
        /// </summary>
        public bool IsBGMEnabled
        {
            get
            {
                return !Factory.Has<SessionData>() || Factory.Get<SessionData>().ToggleBGM == null || Factory.Get<SessionData>().ToggleBGM.Value;
            }
        }

        /// <summary>
        /// The session's SFX toggle; on while no session is registered yet.
        /// </summary>
        public bool IsSFXEnabled
        {
            get
            {
                return !Factory.Has<SessionData>() || Factory.Get<SessionData>().ToggleSFX == null || Factory.Get<SessionData>().ToggleSFX.Value;
            }
        }
        #endregion

        #region Unity Events
        private void Awake()
        {
            Factory.Register<AudioPlayer>(this);

            bgmSource = CreateSource("BGM");
            sfxSource = CreateSource("SFX");
            ambienceSource = CreateSource("Ambience");

            bgmEnabled = IsBGMEnabled;
            sfxEnabled = IsSFXEnabled;
        }

        /// <summary>
        /// Follows the toggles. SessionData replaces its toggle properties when it reloads, so they
        /// are read each frame rather than subscribed to once.
        /// </summary>
        private void Update()
        {
            bool bgm = IsBGMEnabled;
            if (bgm != bgmEnabled)
            {
                bgmEnabled = bgm;
                if (bgm)
                {
                    StartBgm();
                }
                else
                {
                    StopBgmFade();
                    bgmSource.Pause();
                }
            }

            bool sfx = IsSFXEnabled;
            if (sfx != sfxEnabled)
            {
                sfxEnabled = sfx;
                if (!sfx)
                {
                    // A looping ambience would otherwise go on with sound effects off.
                    StopCurrentAmbience();
                }
            }
        }

        private void OnDestroy()
        {
            Factory.Clean<AudioPlayer>();
        }
        #endregion

        #region Sound Effects
        public void PlaySFX(SFX sfx, float volume = 1f)
        {
            if (!IsSFXEnabled)
            {
                return;
            }

            sfxSource.clip = GetClip(sfx);
            sfxSource.loop = false;
            sfxSource.volume = volume * masterVolume;
            sfxSource.Play();
            Debug.LogFormat("[AudioPlayer] SFX {0}", sfx);
        }

        /// <summary>
        /// Plays a closing sound effect (victory, defeat) while the music fades out and stops.
        /// </summary>
        public void PlaySFXFadeBgm(SFX sfx, float volume)
        {
            PlaySFX(sfx, volume);

            bgmWanted = false;
            if (bgmSource.isPlaying)
            {
                StopBgmFade();
                bgmFade = StartCoroutine(Fade(bgmSource, bgmSource.volume, 0f, 0f, delegate ()
                {
                    bgmFade = null;
                    bgmSource.Stop();
                }));
            }
        }

        /// <summary>
        /// Loops a sound effect on the ambience channel until StopCurrentAmbience.
        /// </summary>
        public void PlaySFXAsAmbience(SFX sfx, float volume)
        {
            if (!IsSFXEnabled)
            {
                return;
            }

            ambienceSource.clip = GetClip(sfx);
            ambienceSource.loop = true;
            ambienceSource.volume = volume * masterVolume;
            ambienceSource.Play();
            Debug.LogFormat("[AudioPlayer] SFX {0} (ambience)", sfx);
        }

        public void StopCurrentAmbience()
        {
            ambienceSource.Stop();
            ambienceSource.clip = null;
        }
        #endregion

        #region Music
        public void PlayBgm(BGM bgm, float volume = 1f)
        {
            StopBgmFade();
            bgmSource.Stop();

            currentBgm = bgm;
            hasBgm = true;
            bgmVolume = volume;
            bgmSource.clip = GetClip(bgm);
            bgmSource.loop = true;
            bgmWanted = true;

            StartBgm();
        }

        public bool IsBGMPlaying(BGM bgm)
        {
            return hasBgm && currentBgm == bgm && bgmSource.isPlaying;
        }

        public void PauseBGM()
        {
            bgmWanted = false;
            StopBgmFade();
            bgmSource.Pause();
        }

        /// <summary>
        /// Starts the last music again after PauseBGM or StopBGM (while BGM is on).
        /// </summary>
        public void ResumeBGM()
        {
            bgmWanted = true;
            StartBgm();
        }

        public void StopBGM()
        {
            bgmWanted = false;
            StopBgmFade();
            bgmSource.Stop();
        }
        #endregion

        #region Audio Lists
        /// <summary>
        /// Replaces the sound-effect list with the scene's general set.
        /// </summary>
        public void ImportAudioList(AudioCollectionDictionary list)
        {
            sfxList.Clear();
            AddAudioList(list);
        }

        /// <summary>
        /// Puts a set of sound effects on top of the list; a clip for an SFX already there replaces it.
        /// </summary>
        public void AddAudioList(AudioCollectionDictionary list)
        {
            foreach (var pair in list)
            {
                sfxList[pair.Key] = pair.Value;
            }
        }

        public void AddAudioList(AudioBGMDictionary list)
        {
            foreach (var pair in list)
            {
                bgmList[pair.Key] = pair.Value;
            }
        }
        #endregion

        #region Fades
        /// <summary>
        /// Raises the source's volume from silence to the master volume after delay seconds, then
        /// calls onComplete (may be null).
        /// </summary>
        public void FadeIn(AudioSource source, Action onComplete, float delay)
        {
            source.volume = 0f;
            StartCoroutine(Fade(source, 0f, masterVolume, delay, onComplete));
        }

        /// <summary>
        /// Lowers the source's volume to silence, then calls onComplete (the caller stops it there).
        /// </summary>
        public void FadeOut(AudioSource source, Action onComplete)
        {
            StartCoroutine(Fade(source, source.volume, 0f, 0f, onComplete));
        }

        private IEnumerator Fade(AudioSource source, float from, float to, float delay, Action onComplete)
        {
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }

            float elapsed = 0f;
            while (elapsed < fadeDuration)
            {
                elapsed += Time.deltaTime;
                source.volume = Mathf.Lerp(from, to, elapsed / fadeDuration);
                yield return null;
            }

            source.volume = to;
            if (onComplete != null)
            {
                onComplete();
            }
        }
        #endregion

        #region Local Functions
        private AudioSource CreateSource(string channel)
        {
            GameObject holder = new GameObject(channel);
            holder.transform.SetParent(transform, false);
            return holder.AddComponent<AudioSource>();
        }

        /// <summary>
        /// Plays the current music if the game wants it, BGM is on and it is not already playing.
        /// </summary>
        private void StartBgm()
        {
            if (!hasBgm || !bgmWanted || !IsBGMEnabled || bgmSource.isPlaying)
            {
                return;
            }

            StopBgmFade();
            bgmSource.volume = bgmVolume * masterVolume;
            bgmSource.Play();
            Debug.LogFormat("[AudioPlayer] BGM {0}", currentBgm);
        }

        private void StopBgmFade()
        {
            if (bgmFade != null)
            {
                StopCoroutine(bgmFade);
                bgmFade = null;
            }
        }

        private AudioClip GetClip(SFX sfx)
        {
            AudioClip clip;
            if (!sfxList.TryGetValue(sfx, out clip) || clip == null)
            {
                // Art and sound are blank placeholders here.
                clip = new AudioClip { name = sfx.ToString() };
            }
            return clip;
        }

        private AudioClip GetClip(BGM bgm)
        {
            AudioClip clip;
            if (!bgmList.TryGetValue(bgm, out clip) || clip == null)
            {
                clip = new AudioClip { name = bgm.ToString() };
            }
            return clip;
        }
        #endregion
    }
}
