/*
 * The module a level's pool item (pattern) belongs to; named in level data (PoolType).
 */
namespace Garrovio
{
    public enum PoolItemType
    {
        Dribbling,
        Blocking,
        Dunking,
    }
}
