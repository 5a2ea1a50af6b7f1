/*
 * The channel a cinematic's audio clip plays on, which decides the setting it obeys.
 */
namespace Garrovio
{
    public enum CinematicAudioType
    {
        BGM,
        SFX,
        VOICE,
    }
}
