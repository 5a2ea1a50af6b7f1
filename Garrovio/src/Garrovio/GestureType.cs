/*
 * The touch gestures GestureHandler reports.
 */
namespace Garrovio
{
    public enum GestureType
    {
        TAP,
        SWIPE,
        LONG_PRESS,
        PINCH,
    }
}
