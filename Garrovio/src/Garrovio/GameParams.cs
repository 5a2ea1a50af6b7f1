/*
 * Names the string keys shared across gesture, swipe, tap, pinch, button, input, player, AI,
 * pause, damage, dunk, cinematic and loading data, so every sender and reader spells each key the
 * same way.
 */
namespace Garrovio
{
    /// <summary>
    /// Holds only const members, whose values C# compiles into each caller, so changing a string
    /// changes the key only in code rebuilt against it.
    /// </summary>
    public sealed class GameParams
    {
        // Gesture
        public const string GESTURE_TYPE = "GestureType";
        public const string GESTURE_SHAPE = "GestureShape";
        public const string GESTURE_ACCURACY = "GestureAccuracy";
        public const string GESTURE_FLAG = "GestureFlag";

        // Swipe
        public const string SWIPE_DIRECTION = "SwipeDirection";
        public const string SWIPE_HEAD_POSITION = "SwipeHeadPosition";
        public const string SWIPE_TAIL_POSITION = "SwipeTailPosition";
        public const string SWIPE_ACCURACY = "SwipeAccuracy";

        // Tap
        public const string TAP_POSITION = "TapPosition";

        // Pinch
        public const string PINCH_POSITION = "PinchPosition";

        // UI events
        public const string BUTTON_TYPE = "ButtonType";

        // Input
        public const string ACTION = "Action";
        public const string H_ZONE = "HZone";
        public const string V_ZONE = "VZone";

        // Player data
        public const string DRIBBLING_NODE_INDEX = "DribblingNodeIndex";

        // AI
        public const string ROUTINE_NAME = "RoutineName";

        public const string IS_PAUSED = "IsPaused";

        public const string IS_DAMAGED = "IsDamaged";

        /// <summary>
        /// The key is the string value, not the constant's name: DUNK_POSITION_INDEX reads and
        /// writes "DunkingPositionIndex".
        /// </summary>
        public const string DUNK_POSITION_INDEX = "DunkingPositionIndex";
        public const string CINEMATIC_LEVEL = "CinematicLevel";
        public const string LOADING_SCENE = "Load";
        public const string LOADING_PROGRESS = "LoadingProgress";
    }
}
