/*
 * The stars a finished phase earns.
 */
namespace Garrovio.Data
{
    public enum RewardType
    {
        Invalid,
        OneStar,
        TwoStar,
        ThreeStar,
    }
}
