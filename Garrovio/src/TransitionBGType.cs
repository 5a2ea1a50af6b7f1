/*
 * The backgrounds a transition animation shows behind it (set on each TransitionBG).
 */
public enum TransitionBGType
{
}
