/*
 * The blocking tutorial's hand animations; each name is the animator state played.
 */
namespace Garrovio.Tutorial
{
    public enum BlockingAnimation
    {
        Blocking_Swipe_Left,
        Blocking_Swipe_Right,
        Blocking_Swipe_Up,
    }
}
