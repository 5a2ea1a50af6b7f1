/*
 * What a game button (Garrovio.Button) does; sent with its click under "ButtonType".
 */
namespace Garrovio
{
    public enum ButtonType
    {
        NO_OPERATION,
        LEFT,
        RIGHT,
        SHOOT,
        DRIBBLING,
        SHOOTING,
        DUNKING,
        BLOCKING,
    }
}
