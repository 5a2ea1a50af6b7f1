/*
 * What a GameCommand asks for, from the player's input or the opponent's routines; blocking patterns name
 * them in their data (CommandType).
 */
namespace Garrovio.Gameplay
{
    public enum GameCommandType
    {
        Invalid,
        IDLE,
        FORWARD,
        LEFT,
        RIGHT,
        FAKE_LEFT,
        FAKE_RIGHT,
        FAKE_SHOOT,
        SHOOT,
        MISS,
        BLOCK,
        ATTEMPT_BLOCK,
        STEAL,
    }
}
