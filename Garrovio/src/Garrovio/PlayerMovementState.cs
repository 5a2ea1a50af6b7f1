/*
 * Whether the dribbling player is moving between nodes or waiting for a swipe.
 */
namespace Garrovio
{
    public enum PlayerMovementState
    {
        WAITING_FOR_INPUT,
        MOVING,
    }
}
