/*
 * The transition animations TransitionWindow queues between the moments of a level (names as written,
 * ROTATE_HORIZONATL_PLAYER included). FADE and FADE_IN_AND_OUT are one value: the window runs that fade
 * itself, so TransitionFade plays nothing.
 */
public enum TransitionAnimationType
{
    FADE,
    FADE_IN_AND_OUT = FADE,
    ROTATE_VERTICAL_PLAYER,
    ROTATE_VERTICAL_RING,
    ROTATE_HORIZONATL_PLAYER,
    ROTATE_HORIZONTAL_RING,
    GAZE_PLAYER,
    STEAL,
    SHOOT,
    DUNK,
    BLOCK,
    HAPPY_MASTERS,
    HAPPY_WAX,
    SAD_MASTERS,
    SAD_WAX,
}
