using System.Linq;
using System.Reflection;
using Common.Utils;
using Garrovio.Controls;
using Garrovio.Data;
using Garrovio.Environment;
using Garrovio.Gameplay;
using Xunit;

namespace Garrovio.Tests
{
    public class DribblingTests
    {
        private const int NONE = int.MinValue;

        /// <summary>The player's lane, -2 (left) to 2 (right), as the dribbling logic keeps it.</summary>
        private static int Lane()
        {
            return (int)typeof(DribblingLogic).GetField("currentPlayerPosition", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Factory.Get<DribblingControls>().GetComponent<DribblingLogic>());
        }

        private static NodePositionType Shown(int lane)
        {
            return EnvironmentManager.Instance.DribblingPositionSet.GetNode(lane).NodeType;
        }

        private static int LaneShowing(NodePositionType type)
        {
            return Enumerable.Range(-2, 5).Where(lane => Shown(lane) == type).DefaultIfEmpty(NONE).First();
        }

        /// <summary>A tap on the left or the right half of the screen towards the lane, unless the next lane is a red circle.</summary>
        private static void StepTowards(Game game, int lane, bool intoCircles)
        {
            int next = lane == NONE || lane == Lane() ? Lane() : Lane() + (lane < Lane() ? -1 : 1);
            bool step = next != Lane() && (intoCircles || Shown(next) != NodePositionType.DEATH);
            game.Run(step ? (next < Lane() ? "tap 400 500" : "tap 1500 500") : "wait 0.1", "wait 0.1");
        }

        [Fact]
        public void StarsScoreARedCircleCostsABallTheWavesGoOnAndTheLevelEndsWithItsResults()
        {
            Game game = LevelTests.Play("level001");
            SessionData session = Factory.Get<SessionData>();
            Assert.Equal(GamePhase.DRIBBLING, GameStateManager.Instance.CurrentPhase);
            Assert.Contains("Lanes", game.Screen);
            Assert.Contains("Left [image left alpha 1, button]", game.Screen);

            // stand on a red circle until it bursts: a ball is lost
            int balls = session.BallCount;
            for (int i = 0; i < 200 && session.BallCount == balls; i++) { StepTowards(game, LaneShowing(NodePositionType.DEATH), true); }
            Assert.Equal(balls - 1, session.BallCount);
            Assert.Equal(1, session.DribblingBallMissCount.Value);

            // the buttons move one lane, clamped at the edge, whose marker dims
            game.Run("click Left", "wait 0.5", "click Left", "wait 0.5", "click Left", "wait 0.5", "click Left", "wait 0.5");
            Assert.Equal(-2, Lane());
            Assert.Contains("Left [image left alpha 0.39, button]", game.Screen);
            game.Run("click Right", "wait 0.5");
            Assert.Equal(-1, Lane());

            // chase the stars past the last wave, into new patterns, up to three stars (the third late in its row, so
            // the next row's star is taken before the results) and the results, shown and paid once
            int performance = session.PerformanceCount, goal = Factory.Get<LevelManager>().Level.Star3Requirement, cash = Factory.Get<PlayerData>().Cash.Value;
            FieldInfo row = typeof(DribblingLogic).GetField("currentLevel", BindingFlags.Instance | BindingFlags.NonPublic);
            for (int i = 0; i < 2000 && !game.Screen.Contains("Scene VisualNovel"); i++)
            {
                bool hold = session.PerformanceCount == goal - 1 && ((DribblingLevelData)row.GetValue(Factory.Get<DribblingControls>().GetComponent<DribblingLogic>())).CurrentDuration > 0.5f;
                if (hold) { game.Run("wait 0.1"); } else { StepTowards(game, LaneShowing(NodePositionType.BONUS), false); }
            }
            Assert.True(session.PerformanceCount > goal);
            Assert.True(session.DribblingNextRowCount.Value > 6);
            while (game.Screen.Contains("Scene VisualNovel")) { game.Run("click Next", "wait 1"); }
            game.Run("wait 3");
            Assert.Contains("Scene Result", game.Screen);
            Assert.Equal(Status.ThreeStar, Factory.Get<PlayerData>().GetProgressionData("level001").starsAcquired);
            Assert.Equal(2, game.Log.ToString().Split("Show Scene:VisualNovel").Length - 1);
            Assert.Equal(cash + Factory.Get<LevelManager>().Level.Star3CashReward, Factory.Get<PlayerData>().Cash.Value);
            Assert.DoesNotContain("Exception", game.Log.ToString());
        }

        [Fact]
        public void ARowPacksThreeBitsALaneFromTheLeftmostLaneInTheHighBits()
        {
            // lane -2 in bits 12-14 down to lane +2 in bits 0-2: BONUS, NORMAL, DEATH, NORMAL, BONUS
            DribblingLevelData pattern = new DribblingLevelData();
            pattern.RowNodes[0] = (4 << 12) | (1 << 9) | (2 << 6) | (1 << 3) | 4;
            Assert.Equal(new[] { NodePositionType.BONUS, NodePositionType.NORMAL, NodePositionType.DEATH, NodePositionType.NORMAL, NodePositionType.BONUS }, pattern.NodeRows(0));
            Assert.Equal(Enumerable.Repeat(NodePositionType.NORMAL, 5), pattern.NodeRows(1));

            // the shipped tutorial pattern's first row: red circles on both edge lanes
            DribblingLevelData tutorial = DribblingLevelData.Create(UnityEngine.Resources.Load<UnityEngine.TextAsset>("DribblingPatterns/DribblingTutorial").text);
            Assert.Equal(new[] { NodePositionType.DEATH, NodePositionType.NORMAL, NodePositionType.NORMAL, NodePositionType.NORMAL, NodePositionType.DEATH }, tutorial.NodeRows(0));
        }
    }
}
