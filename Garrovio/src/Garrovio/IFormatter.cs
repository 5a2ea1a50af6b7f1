/*
 * Marks data that Formatter may save to and load from a file.
 */
namespace Garrovio
{
    public interface IFormatter
    {
    }
}
