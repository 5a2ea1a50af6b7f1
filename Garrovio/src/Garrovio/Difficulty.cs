/*
 * How hard a pattern or opponent is. Easy is 1: Probability turns its 0-based pick into (pick + 1).
 */
namespace Garrovio
{
    public enum Difficulty
    {
        Invalid = 0,
        Easy = 1,
        Medium = 2,
        Hard = 3,
    }
}
