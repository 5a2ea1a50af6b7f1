/*
 * How the player must answer an opponent's blocking action: the usual swipe, the reverse, or nothing.
 */
namespace Garrovio
{
    public enum ActionGestureType
    {
        Normal,
        Reverse,
        DoNothing,
    }
}
