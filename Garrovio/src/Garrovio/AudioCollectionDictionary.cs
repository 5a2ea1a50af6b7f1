/*
 * A set of sound-effect clips by SFX, handed to AudioPlayer by a scene (SceneAudioImport).
 */
using System;
using UnityEngine;

namespace Garrovio
{
    [Serializable]
    public class AudioCollectionDictionary : SerializableDictionary<SFX, AudioClip>
    {
    }
}
