/*
 * A module's game logic as its controls see it: switched on and off with them.
 */
namespace Garrovio
{
    public interface IGameplayLogic
    {
        void EnableLogic();

        void DisableLogic();
    }
}
