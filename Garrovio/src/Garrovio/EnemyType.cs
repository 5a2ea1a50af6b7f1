/*
 * The opponents; a level's XML names its own (EnemyType = "Popoy"), Gasti when it names none.
 */
namespace Garrovio
{
    public enum EnemyType
    {
        Gasti,
        Popoy,
    }
}
