using System.Collections.Generic;
using System.Text.RegularExpressions;
using Common.Utils;
using Garrovio.Data;
using Xunit;

namespace Garrovio.Tests
{
    public class DunkingTests
    {
        /// <summary>
        /// Each shape as a stroke in screen pixels. The recorder drops a stroke's first two frames (a `draw` moves
        /// through each segment in three), so each stroke starts with a short step.
        /// </summary>
        public static readonly Dictionary<string, string> Strokes = new Dictionary<string, string>
        {
            ["Line"] = "660 540 690 540 810 540 960 540 1110 540 1260 540",
            ["VShape"] = "660 840 674 812 810 540 960 240 1110 540 1260 840",
            ["Circle"] = "960 840 990 838 1172 752 1260 540 1172 328 960 240 748 328 660 540 748 752 960 840",
        };

        /// <summary>The gestures the trail has shown so far, from the Player's output.</summary>
        private static MatchCollection Shown(Game game) { return Regex.Matches(game.Log.ToString(), @"TrailDrawer::Draw Shape:(\w+)"); }

        /// <summary>Waits until the trail shows a gesture past the given count of shown ones; its name.</summary>
        public static string NextGesture(Game game, int shown)
        {
            for (int i = 0; i < 60 && Shown(game).Count <= shown; i++) { game.Run("wait 0.5"); }
            Assert.True(Shown(game).Count > shown, "no gesture shown");
            return Shown(game)[Shown(game).Count - 1].Groups[1].Value;
        }

        /// <summary>Traces each gesture of the next dunk (past the given count of shown ones) until its pattern is clear; the count then.</summary>
        public static int TracePattern(Game game, int shown)
        {
            string gesture = NextGesture(game, shown);
            shown = Shown(game).Count;
            while (!game.Screen.Contains("Success [text \"Success\"]"))
            {
                game.Run("draw " + Strokes[gesture], "wait 0.2");
                Assert.True(Shown(game).Count > shown || game.Screen.Contains("Success"), "the traced " + gesture + " did not pop");
                shown = Shown(game).Count;
                gesture = Shown(game)[shown - 1].Groups[1].Value;
            }
            return shown;
        }

        [Fact]
        public void TheShownGestureScoresAnotherBuzzesTheTimerLosesABallAndThreeStarsEndTheLevel()
        {
            Game game = LevelTests.Play("level004", "level004");
            SessionData session = Factory.Get<SessionData>();
            string gesture = NextGesture(game, 0);
            string screen = game.Screen.Replace("\r", "");
            // the trail's curve is the shape's, its points named after it; one gesture to trace
            Assert.Matches("Shape\n\\s+" + gesture, screen);
            Assert.Contains("GestureCount [text \"1\"]", screen);

            game.Run("draw " + Strokes[gesture == "Line" ? "VShape" : "Line"], "wait 0.2");
            Assert.Equal(1, session.DunkingFailGesture.Value);
            Assert.Contains("[AudioPlayer] SFX Buzzer2", game.Log.ToString());
            Assert.Contains("GestureCount [text \"1\"]", game.Screen);

            game.Run("draw " + Strokes[gesture], "wait 0.2");
            Assert.Equal(1, session.DunkingSuccessfulGesture.Value);
            Assert.Contains("GestureCount [text \"0\"]", game.Screen);
            Assert.Contains("Success [text \"Success\"]", game.Screen);
            // the dunk scores when the slow motion ends
            Assert.Equal(0, session.PerformanceCount);
            game.Run("wait 10");
            Assert.Equal(1, session.PerformanceCount);
            Assert.Equal(1, session.DunkingSuccessfulDunk.Value);

            // the next dunk's timer runs out
            NextGesture(game, Shown(game).Count);
            game.Run("wait 10.2");
            Assert.Equal(4, session.BallCount);
            Assert.Equal(1, session.DunkingFailDunk.Value);
            Assert.Contains("Fail [text \"Fail\"]", game.Screen);
            Assert.Equal(1, session.PerformanceCount);

            int shown = Shown(game).Count;
            for (int i = 0; i < 5; i++) { shown = TracePattern(game, shown); }
            for (int i = 0; i < 30 && !game.Screen.Contains("Scene VisualNovel"); i++) { game.Run("wait 0.5"); }
            Assert.Equal(6, session.PerformanceCount);
            Assert.Equal(4, session.BallCount);
            while (game.Screen.Contains("Scene VisualNovel")) { game.Run("click Next", "wait 1"); }
            game.Run("wait 3");
            Assert.Contains("Scene Result", game.Screen);
            Assert.Equal(Status.ThreeStar, Factory.Get<PlayerData>().GetProgressionData("level004").starsAcquired);
            Assert.Single(Regex.Matches(game.Log.ToString(), "Show Scene:VisualNovel From:GameKernel"));
            Assert.DoesNotContain("Exception", game.Log.ToString());
        }

        /// <summary>What the recogniser reports decides: the shown gesture at 0.7 or more pops, anything else buzzes.</summary>
        [Fact]
        public void OnlyTheShownGestureAtSevenTenthsOrMorePops()
        {
            Game game = LevelTests.Play("level004", "level004");
            SessionData session = Factory.Get<SessionData>();
            string gesture = NextGesture(game, 0);
            string other = gesture == "Line" ? "VShape" : "Line";
            void Recognized(string shape, float accuracy)
            {
                Common.Signal.Signal signal = GameSignals.OnGestureRecognized;
                signal.ClearParameters();
                signal.AddParameter("GestureShape", shape);
                signal.AddParameter("GestureAccuracy", accuracy);
                signal.Dispatch();
            }

            Recognized(gesture, 0.69f);
            Recognized(other, 1f);
            Recognized(string.Empty, 0f);
            Assert.Equal(3, session.DunkingFailGesture.Value);
            Assert.Equal(0, session.DunkingSuccessfulGesture.Value);
            Assert.Contains("GestureCount [text \"1\"]", game.Screen);

            Recognized(gesture, 0.7f);
            Assert.Equal(1, session.DunkingSuccessfulGesture.Value);
            Assert.Contains("GestureCount [text \"0\"]", game.Screen);
            // the pattern is clear: later strokes count for nothing
            Recognized(gesture, 1f);
            Assert.Equal(1, session.DunkingSuccessfulGesture.Value);
            Assert.Equal(3, session.DunkingFailGesture.Value);
        }
    }
}
