/*
 * Whether GestureRecorder records the dunking gestures; sent as a signal parameter.
 */
namespace Garrovio
{
    public enum GestureFlag
    {
        OFF,
        ON,
    }
}
