/*
 * The player's last blocking input: the command it stands for and the swipe that made it. A
 * value type, so BlockingLogic can reset its copy before any input has come.
 */
using Garrovio.Gameplay;

namespace Garrovio
{
    public struct BlockingGestureInput
    {
        public GameCommand Command;
        public TKSwipeDirection Gesture;
    }
}
