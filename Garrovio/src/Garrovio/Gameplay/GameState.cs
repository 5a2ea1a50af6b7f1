/*
 * The states GameStateManager steps through: before the start, the start, then one per phase.
 */
namespace Garrovio.Gameplay
{
    public enum GameState
    {
        INACTIVE,
        START,
        DRIBBLING_PHASE,
        SHOOTING_PHASE,
        DUNKING_PHASE,
        BLOCKING_PHASE,
    }
}
