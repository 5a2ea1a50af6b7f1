/*
 * The phases of a level; a level's XML names its phase (Phase = "SHOOTING"). COUNT ends the list and marks
 * a UI panel that stays up in every phase.
 */
namespace Garrovio.Gameplay
{
    public enum GamePhase
    {
        Invalid,
        DRIBBLING,
        SHOOTING,
        DUNKING,
        BLOCKING,
        ONE_V_ONE,
        COUNT,
    }
}
