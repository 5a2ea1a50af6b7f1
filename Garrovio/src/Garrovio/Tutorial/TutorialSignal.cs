/*
 * Holds one shared set of named tutorial signals as static readonly fields, covering blocking
 * popups, dunking and swipe gestures, one-versus-one tutorials, shooting, map play and tutorial
 * completion. Code that raises an event and code that handles it refer to the same Signal object.
 */
using Common.Signal;

namespace Garrovio.Tutorial {
	public static class TutorialSignal {
		/// <summary>
		/// Each field is created once, before the class is first used, by the static initializers.
		/// </summary>
		public static readonly Signal SHOW_BLOCKING = new Signal ("ShowBlocking");
		public static readonly Signal DEATH_NODE = new Signal("DeathNode");
		public static readonly Signal ONE_STAR = new Signal("OneStar");
		public static readonly Signal SHOW_DUNKING_GESTURE = new Signal ("ShowDunkingGesture");
		public static readonly Signal HIDE_DUNKING_GESTURE = new Signal ("HideDunkingGesture");
		public static readonly Signal DUNKING_GESTURE_DRAWN = new Signal ("DunkingGestureDrawn");
		public static readonly Signal MAP_PLAY = new Signal ("MapPlay");
		public static readonly Signal SHOW_ONEVONE_TUTORIAL = new Signal("ShowOnevOneTutorial");
		public static readonly Signal SHOW_ONEVONE_DUNKING_TUTORIAL = new Signal("ShowOnevOneDunkingTutorial");
		public static readonly Signal SHOOT = new Signal ("Shoot");
		public static readonly Signal SHOW_SWIPE_TUTORIAL = new Signal ("ShowSwipeTutorial");
		public static readonly Signal ON_TUTORIAL_DONE = new Signal ("OnTutorialDone");
	}
}
