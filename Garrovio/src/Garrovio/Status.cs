/*
 * A level's progress on the map, in rising order: code compares them (starsAcquired < Status.TwoStar).
 */
namespace Garrovio
{
    public enum Status
    {
        Invalid,
        Locked,
        Unlocked,
        OneStar,
        TwoStar,
        ThreeStar,
    }
}
