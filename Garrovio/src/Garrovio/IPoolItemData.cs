/*
 * A level's pool of pattern items (PoolItemData).
 */
namespace Garrovio
{
    public interface IPoolItemData
    {
    }
}
