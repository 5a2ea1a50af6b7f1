/*
 * The cinematics (cut-scene films); CinematicData gives each one's scene.
 */
namespace Garrovio.Data
{
    public enum CinematicType
    {
        INTRO,
        EP1_MID_CUTSCENE,
        EP1_END_CUTSCENE,
    }
}
