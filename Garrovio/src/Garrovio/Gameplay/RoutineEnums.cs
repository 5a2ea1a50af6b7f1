/*
 * The opponent's routines: what kind a routine is (an action unless it says otherwise) and how far it got.
 */
namespace Garrovio.Gameplay
{
    public enum RoutineType
    {
        Action,
        Condition,
        Collection,
    }

    public enum RoutineState
    {
        Invalid,
        Running,
        Success,
        Failure,
    }
}
