/*
 * A set of music clips by BGM, handed to AudioPlayer by a scene (SceneAudioImport).
 */
using System;
using UnityEngine;

namespace Garrovio
{
    [Serializable]
    public class AudioBGMDictionary : SerializableDictionary<BGM, AudioClip>
    {
    }
}
