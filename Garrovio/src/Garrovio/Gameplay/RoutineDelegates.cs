/*
 * Callbacks of the opponent's routines: where a routine sends the command it acts out, and the test a
 * Condition routine runs.
 */
namespace Garrovio.Gameplay
{
    public delegate void OnProcessRoutine(GameCommand command);

    public delegate bool ConditionDelegate();
}
