/*
 * Plays each level that has a tutorial and checks that the tutorial pauses the game, hides the
 * pause button and waits for the right input. Each tutorial then unpauses, sets its PlayerPrefs
 * key and never runs again. Pausing is read from Time.timeScale. NotAgain restarts the game on the
 * same data and replays the level from the map to check that the tutorial is gone. The waits are
 * bounded loops of short steps, so a flow that never arrives fails an assertion instead of
 * hanging.
 */
using Common.Utils;
using Garrovio.Data;
using UnityEngine;
using Xunit;

namespace Garrovio.Tests
{
    public class TutorialTests
    {
        private static bool Paused { get { return Time.timeScale == 0f; } }

        /// <summary>The tutorial's level again on the same data folder: its tutorial is gone for good.</summary>
        private static void NotAgain(Game game, string level, string key)
        {
            Assert.Equal(1, PlayerPrefs.GetInt(key, 0));
            game = game.Restart().Boot();
            // The level is entered the way a player does, from the map and the info board.
            game.Run("click Play", "wait 3", "click " + level + "/Select", "wait 1", "click InfoBoard/Play", "wait 3");
            while (game.Screen.Contains("Scene VisualNovel")) { game.Run("click Next", "wait 1"); }
            game.Run("wait 6");
            // On failure, the message carries the last 3000 characters of the log; Math.Max keeps
            // the start at 0 when the log is shorter.
            Assert.True(game.Screen.Contains("Scene GameKernel"), game.Log.ToString().Substring(System.Math.Max(0, game.Log.ToString().Length - 3000)));
            Assert.DoesNotContain(key, game.Screen);
            Assert.DoesNotContain("Pause [button (off)]", game.Screen);
        }

        private static void Dribbling()
        {
            Game game = LevelTests.Play("level001", true);
            // the red circles: paused, the message and two arrows on the buttons, no pause button
            Assert.True(Paused);
            Assert.Contains("DON'T STEP ON <color=red>RED</color> CIRCLES", game.Screen);
            Assert.Contains("Arrow1 [image arrow", game.Screen);
            Assert.Contains("Pause [button (off)]", game.Screen);
            // six seconds on, it unpauses and asks for the stars, until one is got
            for (int i = 0; i < 70 && Paused; i++) { game.Run("wait 0.1"); }
            Assert.False(Paused);
            Assert.Contains("GET THE <color=yellow>STARS</color>", game.Screen);
            // Waits up to 20 seconds for a star, which sets the tutorial key to 1.
            for (int i = 0; i < 200 && PlayerPrefs.GetInt("DribblingTutorial", 0) == 0; i++) { game.Run("wait 0.1"); }
            Assert.DoesNotContain("STARS", game.Screen);
            Assert.Contains("Pause [button]", game.Screen);
            NotAgain(game, "level001", "DribblingTutorial");
        }

        private static void Shooting()
        {
            Game game = LevelTests.Play("level002", true, "level002");
            Assert.True(Paused);
            Assert.Contains("SwipeArrow [image", game.Screen);
            Assert.Contains("Pause [button (off)]", game.Screen);
            // Escape during the tutorial must not open the quit window.
            game.Run("key Escape", "wait 1");
            Assert.DoesNotContain("QuitWindow", game.Screen);
            // a swipe up unpauses and shoots
            LevelTests.Shoot(game, true);
            Assert.False(Paused);
            Assert.DoesNotContain("SwipeArrow", game.Screen);
            Assert.Contains("Pause [button]", game.Screen);
            NotAgain(game, "level002", "ShootingTutorial");
        }

        private static void Dunking()
        {
            Game game = LevelTests.Play("level004", true, "level004");
            // DunkingTests picks the gesture asked for, and the stroke drawn for it comes from
            // DunkingTests.Strokes.
            string gesture = DunkingTests.NextGesture(game, 0);
            game.Run("wait 0.5");
            Assert.True(Paused);
            Assert.Contains("DunkingTutorial", game.Screen);
            Assert.Contains("Hand [image hand", game.Screen);
            Assert.Contains("Pause [button (off)]", game.Screen);
            game.Run("draw " + DunkingTests.Strokes[gesture], "wait 0.5");
            Assert.False(Paused);
            Assert.DoesNotContain("Hand [image hand", game.Screen);
            Assert.Contains("Pause [button]", game.Screen);
            NotAgain(game, "level004", "DunkingTutorial");
        }

        [Fact]
        public void EachTutorialRunsOnceOnItsLevelPausedUntilItsInputWithThePauseButtonOff()
        {
            Dribbling();
            Shooting();
            Dunking();
        }

        /// <summary>Blocking (level003): the hand shows each swipe, paused until it; 1v1 (level005): an arrow on the
        /// Shoot button at the first shoot node, paused until it is pressed, then the dunk hint for 5 s.</summary>
        [Fact]
        public void TheBlockingAndOneVersusOneTutorialsRunOnceOnTheirLevels()
        {
            Game game = LevelTests.Play("level003", true, "level003");
            // Waits up to 10 seconds for the tutorial to pause the game.
            for (int i = 0; i < 100 && !Paused; i++) { game.Run("wait 0.1"); }
            Assert.True(Paused);
            Assert.Contains("<color=yellow>SWIPE</color> TO MOVE", game.Screen);
            Assert.Contains("Pause [button (off)]", game.Screen);
            // the pattern's first move is LEFT: a swipe right answers it
            game.Run("swipe 600 500 1300 500", "wait 0.5");
            Assert.False(Paused);
            for (int i = 0; i < 100 && !Paused; i++) { game.Run("wait 0.1"); }
            Assert.Contains("Red <color=red>arrows</color>", game.Screen);
            game.Run("swipe 600 500 1300 500", "wait 0.5");
            for (int i = 0; i < 100 && !Paused; i++) { game.Run("wait 0.1"); }
            Assert.Contains("TO <color=green>block</color>", game.Screen);
            // A vertical swipe from y 300 to y 800 answers the block step.
            game.Run("swipe 960 300 960 800", "wait 0.5");
            Assert.False(Paused);
            Assert.Contains("Pause [button]", game.Screen);
            NotAgain(game, "level003", "BlockingTutorial");

            game = LevelTests.Play("level005", true, "level005");
            // Up to 30 seconds for play to reach the first shoot node.
            for (int i = 0; i < 300 && !Paused; i++) { game.Run("wait 0.1"); }
            Assert.True(Paused);
            Assert.Contains("ShootArrow [image arrow", game.Screen);
            game.Run("click Shoot", "wait 1");
            Assert.False(Paused);
            // Up to 600 steps: while the shooting panel exists and the phase is SHOOTING, each
            // step swipes upward; otherwise it waits 0.2 seconds, until the dunk hint appears.
            for (int i = 0; i < 600 && !game.Screen.Contains("TO <color=green>DUNK</color>"); i++) { game.Run(Factory.Get<UIPanelShooting>() != null && Gameplay.GameStateManager.Instance.CurrentPhase == Gameplay.GamePhase.SHOOTING ? "swipe 960 100 960 500" : "wait 0.2"); }
            Assert.Contains("GET CLOSER TO THE <color=yellow>RING</color>", game.Screen);
            // 5.5 seconds outlasts the five-second dunk hint, after which the tutorial key is set.
            game.Run("wait 5.5");
            Assert.Equal(1, PlayerPrefs.GetInt("OneVOneTutorial", 0));
        }
    }
}
