/*
 * The balls the player can equip; saved and sent to the server as a number.
 */
namespace Garrovio
{
    public enum BallType
    {
        DEFAULT,
        STREET,
        GOLD,
        PEARL,
    }
}
