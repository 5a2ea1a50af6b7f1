/*
 * Plays the blocking phase of level003 by sending text commands to the game harness, and checks
 * how each enemy move and player swipe is judged. The helpers read BlockingLogic's private fsm,
 * currentAction and playerInput fields by reflection. Shown gives a move only while the FSM state
 * is named Actions; Next waits for such a move, and Respond swipes, then waits until the move is
 * no longer shown and the state has left CrossCheckActions. The first test plays the level through
 * to the results screen. The second builds a one-move pattern for each table row, answers any
 * earlier moves with their right swipes and records each row's outcome so that all rows are
 * compared at the end.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Common.Fsm;
using Common.Utils;
using Garrovio.Controls;
using Garrovio.Data;
using Garrovio.Gameplay;
using UnityEngine;
using Xunit;

namespace Garrovio.Tests
{
    public class BlockingTests
    {
        /// <summary>
        /// Each command gives a start x y and an end x y. Left and Right move x by 200 from 960, to
        /// 760 and 1160. Up raises y from 400 to 600 and Down lowers it from 600 to 400, so "Up"
        /// here means a growing y value.
        /// </summary>
        private static readonly Dictionary<string, string> Swipes = new Dictionary<string, string>
        {
            { "Left", "swipe 960 500 760 500" }, { "Right", "swipe 960 500 1160 500" },
            { "Up", "swipe 960 400 960 600" }, { "Down", "swipe 960 600 960 400" },
        };

        /// <summary>
        /// Looks up a non-public instance field by its exact name; a wrong name makes GetField
        /// return null, and the GetValue call then throws NullReferenceException instead of giving
        /// a clear test message.
        /// </summary>
        private static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        private static BlockingLogic Logic { get { return Factory.Get<BlockingControls>().GetComponent<BlockingLogic>(); } }

        /// <summary>
        /// Tests compare this name with literal state names such as Actions, DoActions,
        /// CrossCheckActions, failAction and PreInterruptAction, so renaming a state in the FSM
        /// breaks them.
        /// </summary>
        private static string State { get { return Field<Fsm>(Logic, "fsm").GetCurrentState().GetName(); } }

        /// <summary>The enemy's move while the indicator shows it and the action timer runs, else null.</summary>
        private static BlockingActionData Shown()
        {
            // The Has check comes first and && short-circuits, so State, and with it
            // Factory.Get<BlockingControls>(), is not touched once the blocking controls are gone,
            // for example after the level ends.
            return Factory.Has<BlockingControls>() && State == "Actions" ? Field<BlockingActionData>(Logic, "currentAction") : null;
        }

        /// <summary>Runs frames until the enemy's next move shows (null if none comes).</summary>
        private static BlockingActionData Next(Game game)
        {
            // At most 150 waits of 0.1 give a move up to 15 seconds of game time to appear; the
            // loop stops as soon as one shows.
            for (int i = 0; i < 150 && Shown() == null; i++) { game.Run("wait 0.1"); }
            return Shown();
        }

        /// <summary>Swipes (or lets the timer run out) and runs frames until the move is judged.</summary>
        private static void Respond(Game game, string swipe)
        {
            // A null swipe sends nothing, so the action timer runs out; an unknown key would throw
            // from the dictionary.
            if (swipe != null) { game.Run(Swipes[swipe]); }
            // At most 30 waits of 0.1, or 3 seconds. The loop keeps waiting while the move is
            // still shown or the FSM is still cross-checking, so the caller reads the state only
            // after judgement.
            for (int i = 0; i < 30 && (Shown() != null || State == "CrossCheckActions"); i++) { game.Run("wait 0.1"); }
        }

        /// <summary>The swipe the move asks for: the mirror way, up on a shot, down on a fake shot.</summary>
        private static string RightSwipe(BlockingActionData move)
        {
            // The two side moves map to the opposite side. Every other type, which here is SHOOT,
            // picks by gesture: Normal gives Up and any other gesture (Reverse, DoNothing) gives
            // Down. For example, LEFT/Reverse gives Right, which the table scores as a steal.
            switch (move.Type)
            {
                case GameCommandType.LEFT: return "Right";
                case GameCommandType.RIGHT: return "Left";
                default: return move.ActionGestureType == ActionGestureType.Normal ? "Up" : "Down";
            }
        }

        /// <summary>
        /// Regex.Escape makes the text match literally. The whole log is searched each time, so the
        /// callers compare counts taken before and after an action.
        /// </summary>
        private static int Count(Game game, string line) { return Regex.Matches(game.Log.ToString(), Regex.Escape(line)).Count; }

        [Fact]
        public void RightSwipesPassAndBlockAWrongOneOrNoneLetsTheEnemyScoreAndTheLevelEndsWithResults()
        {
            Game game = LevelTests.Play("level003", "level003");
            SessionData session = Factory.Get<SessionData>();
            Assert.Equal(GamePhase.BLOCKING, GameStateManager.Instance.CurrentPhase);
            Assert.Contains("Scene BlockingControls", game.Screen);

            // the first moves, from an easy pattern (the level's first blocking difficulty): the indicator points the way and
            // the timer runs down; the right swipes pass, then block
            BlockingActionData move = Next(game);
            Assert.Equal(Difficulty.Easy, Factory.Get<BlockingLevel>().Pattern.Difficulty);
            GameObject arrow = Field<GameObject>(Factory.Get<UIManager>().getActionIndicator, "actionArrowIndicator");
            Assert.True(arrow.activeInHierarchy);
            Assert.Equal(move.Type == GameCommandType.LEFT ? 270f : 90f, arrow.transform.rotation.eulerAngles.z, 1);
            // The slider must print as 0 followed by digits, so a timer still showing a whole 1
            // fails this check.
            Assert.Matches(@"ActionTimer \[slider 0\.\d+\]", game.Screen);
            // Side moves are passed with their right swipe until the first shot; each pass must
            // leave the FSM in DoActions.
            while (move.Type != GameCommandType.SHOOT)
            {
                Respond(game, RightSwipe(move));
                Assert.Equal("DoActions", State);
                move = Next(game);
            }
            Assert.Equal(0f, arrow.transform.rotation.eulerAngles.z, 1);
            // Up on a Normal shot is a block: one performance, one HandHit1 sound and still 5
            // balls.
            Respond(game, "Up");
            game.Run("wait 1");
            Assert.Equal(1, session.PerformanceCount);
            Assert.Equal(1, Count(game, "SFX HandHit1"));
            Assert.Equal(5, session.BallCount);

            // a wrong swipe: the enemy shoots and scores, a ball is lost
            move = Next(game);
            Assert.Equal(Difficulty.Easy, Factory.Get<BlockingLevel>().Pattern.Difficulty);
            // Swiping the same way as the move is wrong; a SHOOT move gets Right, which the table
            // also scores as the enemy's shot.
            Respond(game, move.Type == GameCommandType.LEFT ? "Left" : "Right");
            // Four seconds let the enemy's shot play out before the ball count is read.
            game.Run("wait 4");
            Assert.Equal(4, session.BallCount);
            Assert.Equal(1, Count(game, "SFX Shoot"));

            // no swipe: the timer runs out, the enemy shoots and scores
            Next(game);
            Assert.Equal(Difficulty.Easy, Factory.Get<BlockingLevel>().Pattern.Difficulty);
            Respond(game, null);
            game.Run("wait 4");
            Assert.Equal(3, session.BallCount);
            Assert.Equal(2, Count(game, "SFX Shoot"));
            // Neither failure adds a performance, so the count is still the single block from
            // before.
            Assert.Equal(1, session.PerformanceCount);

            // the right swipes to three stars: the cut scene, then the results
            for (int i = 0; i < 60 && (move = Next(game)) != null; i++) { Respond(game, RightSwipe(move)); }
            Assert.True(session.PerformanceCount >= 6);
            Assert.Equal(3, session.BallCount);
            // Waits up to 10 seconds for the cut scene, then clicks Next once a second until it
            // has gone.
            for (int i = 0; i < 10 && !game.Screen.Contains("Scene VisualNovel"); i++) { game.Run("wait 1"); }
            while (game.Screen.Contains("Scene VisualNovel")) { game.Run("click Next", "wait 1"); }
            game.Run("wait 3");
            Assert.Contains("Scene Result", game.Screen);
            Assert.Equal(Status.ThreeStar, Factory.Get<PlayerData>().GetProgressionData("level003").starsAcquired);
            // Finishing level003 must also have created progression data for level004.
            Assert.True(Factory.Get<PlayerData>().HasProgression("level004"));
        }

        /// <summary>
        /// CrossCheck's table: the enemy's move (its command and gesture type) against the player's swipe gives a pass, a
        /// steal, a block or the enemy's shot, with the player's command as judged. "after Down": a fake shot stolen with
        /// a down swipe comes first.
        /// </summary>
        [Fact]
        public void EachMoveAndSwipeGivesTheTablesOutcome()
        {
            // AfterDown rows put a stolen fake shot ahead of the move. All of those rows send no
            // swipe, so the timer runs out and the judged command is IDLE.
            var table = new (GameCommandType Move, ActionGestureType Gesture, string Swipe, bool AfterDown, string Outcome, GameCommandType Command)[]
            {
                (GameCommandType.LEFT, ActionGestureType.Normal, "Right", false, "pass", GameCommandType.RIGHT),
                (GameCommandType.RIGHT, ActionGestureType.Normal, "Left", false, "pass", GameCommandType.LEFT),
                (GameCommandType.LEFT, ActionGestureType.Normal, "Left", false, "shot", GameCommandType.LEFT),
                (GameCommandType.RIGHT, ActionGestureType.Normal, "Right", false, "shot", GameCommandType.RIGHT),
                (GameCommandType.LEFT, ActionGestureType.Normal, "Up", false, "shot", GameCommandType.ATTEMPT_BLOCK),
                (GameCommandType.LEFT, ActionGestureType.Normal, null, true, "shot", GameCommandType.IDLE),
                (GameCommandType.SHOOT, ActionGestureType.Normal, "Up", false, "block", GameCommandType.BLOCK),
                (GameCommandType.SHOOT, ActionGestureType.Normal, "Down", false, "shot", GameCommandType.STEAL),
                (GameCommandType.SHOOT, ActionGestureType.Normal, "Right", false, "shot", GameCommandType.RIGHT),
                (GameCommandType.SHOOT, ActionGestureType.Normal, null, true, "shot", GameCommandType.IDLE),
                (GameCommandType.LEFT, ActionGestureType.Reverse, "Right", false, "steal", GameCommandType.STEAL),
                (GameCommandType.RIGHT, ActionGestureType.DoNothing, "Left", false, "steal", GameCommandType.STEAL),
                (GameCommandType.SHOOT, ActionGestureType.Reverse, "Down", false, "steal", GameCommandType.STEAL),
                (GameCommandType.RIGHT, ActionGestureType.Reverse, "Right", false, "shot", GameCommandType.RIGHT),
                (GameCommandType.LEFT, ActionGestureType.Reverse, "Up", false, "shot", GameCommandType.ATTEMPT_BLOCK),
                (GameCommandType.LEFT, ActionGestureType.DoNothing, "Down", false, "shot", GameCommandType.ATTEMPT_BLOCK),
                (GameCommandType.SHOOT, ActionGestureType.DoNothing, "Up", false, "shot", GameCommandType.ATTEMPT_BLOCK),
                (GameCommandType.SHOOT, ActionGestureType.DoNothing, null, true, "shot", GameCommandType.IDLE),
            };
            Game game = LevelTests.Play("level003", "level003");
            SessionData session = Factory.Get<SessionData>();
            BlockingLevel level = Factory.Get<BlockingLevel>();
            List<string> expected = new List<string>(), outcomes = new List<string>();
            for (int row = 0; row < table.Length; row++)
            {
                var line = table[row];
                // the enemy's next pattern: this move, after a fake shot if the row asks
                BlockingActionData move = new BlockingActionData(line.Move, line.Gesture, 1000);
                BlockingLevelData pattern = new BlockingLevelData("Row" + row, Difficulty.Easy, move);
                // A SHOOT/Reverse move gets Down from RightSwipe, so it is stolen in the loop
                // below before the row's own move shows.
                if (line.AfterDown) { pattern.Actions.Insert(0, new BlockingActionData(GameCommandType.SHOOT, ActionGestureType.Reverse, 1000)); }
                level.Patterns.Add(pattern);
                // Each row adds a new pattern with a name unique to it, such as Row3, and then
                // gives the level a pool that names only that pattern.
                level.LoadFromPool(new List<PoolItem> { new PoolItem { Name = pattern.Name, Type = PoolItemType.Blocking, Difficulty = Difficulty.Easy } });

                BlockingActionData shown;
                while ((shown = Next(game)) != move) { Respond(game, RightSwipe(shown)); }
                // Resetting to 5 balls and 0 performances makes each row's later checks
                // independent of earlier rows; the Shoot sound count is taken now for the same
                // reason.
                session.ResetBallCount(5);
                session.ResetPerformanceCount(0);
                int shots = Count(game, "SFX Shoot");
                Respond(game, line.Swipe);
                string state = State;
                GameCommandType command = Field<BlockingGestureInput>(Logic, "playerInput").Command.Type;
                // DoActions is a pass, or a steal if the player's command was STEAL; failAction is
                // a block; PreInterruptAction is the enemy's shot. Any other state name is
                // recorded as it stands, so it shows in the final comparison. For example,
                // SHOOT/Normal with Up ends in failAction, which is recorded as "block".
                string outcome = state == "DoActions" ? (command == GameCommandType.STEAL ? "steal" : "pass")
                    : state == "failAction" ? "block" : state == "PreInterruptAction" ? "shot" : state;
                // Both lines use the same format, so a wrong outcome is not asserted here. The
                // lists are compared after the loop, which reports all rows together.
                expected.Add(string.Format("{0}/{1} {2}: {3} {4}", line.Move, line.Gesture, line.Swipe ?? "none", line.Outcome, line.Command));
                outcomes.Add(string.Format("{0}/{1} {2}: {3} {4}", line.Move, line.Gesture, line.Swipe ?? "none", outcome, command));

                // what follows: the pattern's next move, a block, or the enemy's shot scoring a ball lost
                if (outcome == "pass" || outcome == "steal")
                {
                    // After a pass or a steal, the next move shown must be a shot, and no ball has
                    // been lost.
                    Assert.Equal(GameCommandType.SHOOT, Next(game).Type);
                    Assert.Equal(5, session.BallCount);
                }
                else
                {
                    game.Run("wait 4");
                    // A block counts one performance, keeps 5 balls and plays no Shoot sound; a
                    // shot gives 0 performances, 4 balls and one more Shoot sound.
                    Assert.Equal(outcome == "block" ? 1 : 0, session.PerformanceCount);
                    Assert.Equal(outcome == "block" ? 5 : 4, session.BallCount);
                    Assert.Equal(outcome == "block" ? shots : shots + 1, Count(game, "SFX Shoot"));
                }
            }
            Assert.Equal(expected, outcomes);
        }
    }
}
