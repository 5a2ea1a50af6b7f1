/*
 * Callbacks of the game's helpers: coroutine steps (CoroutineHelper), what follows a pop-up or a goal
 * check (GameProgressManager, Overlay) and the gesture check of a dunking pattern.
 */
using System.Collections;

namespace Garrovio
{
    public delegate void ProcessDelegate();

    public delegate bool ProcessCondition();

    public delegate IEnumerator EnumeratorDelegate();

    public delegate void ProcessAction();

    /// <summary>Gets the choice the player made in the pop-up (true: the confirming button).</summary>
    public delegate void ProcessActionWithResult(bool result);

    /// <summary>Gets the button the player pressed in an overlay (true: the confirming one).</summary>
    public delegate void OnClickedHandler(bool result);

    /// <summary>Gets the name of each gesture of a dunking pattern.</summary>
    public delegate void ValidateGestureHandler(string gesture);
}
