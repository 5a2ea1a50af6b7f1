/*
 * What a dribbling node holds. A row packs one 3-bit field per node, read with
 * DribblingLevelData.HasBitSet, so each value is one of those three bits.
 */
namespace Garrovio
{
    public enum NodePositionType
    {
        NORMAL = 1 << 0,
        DEATH = 1 << 1,
        BONUS = 1 << 2,
    }
}
