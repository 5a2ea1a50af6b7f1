/*
 * A path along a Bezier curve (Bezier).
 */
namespace Garrovio
{
    public interface IBezier
    {
    }
}
