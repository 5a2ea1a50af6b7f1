/*
 * A step of the opponent's behaviour (Routine and its sequences, selectors and conditions).
 */
namespace Garrovio.Gameplay
{
    public interface IRoutine
    {
    }
}
