/*
 * Helpers here boot the game, unlock levels and go from the main menu through the map and cut
 * scene into a level, and they are shared with the other level tests. Play builds on CutScene: it
 * clicks through the cut scene and waits six seconds for the level to start. Shoot sizes a swipe
 * from the shooting meter's private target. The tests cover a shooting level loading behind its
 * loading screen, a make and a miss, and a three-star win with its rewards and map state.
 */
using System.Linq;
using System.Reflection;
using Common.Utils;
using Garrovio.Data;
using Xunit;

namespace Garrovio.Tests
{
    public class LevelTests
    {
        public static readonly string[] Tutorials = { "DribblingTutorial", "ShootingTutorial", "BlockingTutorial", "DunkingTutorial", "OneVOneTutorial" };

        /// <summary>Boots, opens the map with the given levels playable, and plays one through its cut scene (its tutorial
        /// marked done unless tutorials).</summary>
        public static Game Play(string level, params string[] unlocked) { return Play(new Game().Boot(), level, false, unlocked); }

        public static Game Play(string level, bool tutorials, params string[] unlocked) { return Play(new Game().Boot(), level, tutorials, unlocked); }

        public static Game Play(Game game, string level, bool tutorials, params string[] unlocked)
        {
            CutScene(game, level, tutorials, unlocked);
            while (game.Screen.Contains("Scene VisualNovel")) { game.Run("click Next", "wait 1"); }
            return game.Run("wait 6");
        }

        /// <summary>From the main menu, opens the level's cut scene from the map.</summary>
        private static Game CutScene(Game game, string level, bool tutorials, params string[] unlocked)
        {
            // Status 1 is written for every tutorial key unless tutorials is true, so no tutorial
            // comes up during the level.
            if (!tutorials) { foreach (string key in Tutorials) { Garrovio.Tutorial.TutorialBase.UpdateTutorialStatus(key, 1); } }
            // Each named level gets a progression entry with status Unlocked, so its map button
            // can be selected.
            foreach (string name in unlocked) { Factory.Get<PlayerData>().CreateNextLevel(name, Status.Unlocked); }
            return game.Run("click Play", "wait 3", "click " + level + "/Select", "wait 1", "click InfoBoard/Play", "wait 3");
        }

        /// <summary>A swipe up as long as the shooting meter's target asks (a make), or far off it (a miss).</summary>
        public static Game Shoot(Game game, bool make)
        {
            UIPanelShooting panel = Factory.Get<UIPanelShooting>();
            // The meter's target is private, so it is read by reflection from the live panel.
            float target = (float)typeof(UIPanelShooting).GetField("target", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
            // A make swipes target × 540 pixels: a target of 0.6 gives 324, a swipe from y 100 to
            // 424. A miss uses 10 or 530 pixels, whichever lies on the far side of the target.
            float length = make ? target * 540f : (target > 0.5f ? 10f : 530f);
            // The invariant culture keeps a dot as the decimal point in the command, whatever the
            // machine's locale.
            return game.Run("swipe 960 100 960 " + (100f + length).ToString(System.Globalization.CultureInfo.InvariantCulture), "wait 8");
        }

        [Fact]
        public void ShootingLevelLoadsBehindTheLoadingScreenAndStartsWithItsHud()
        {
            Game game = CutScene(new Game().Boot(), "level002", false, "level002");
            // Up to six rounds of Next clicks, stopping once a loading frame is on screen.
            for (int i = 0; i < 6 && !game.Screen.Contains("Loading00"); i++) { game.Run("wait 0.7", "click Next", "wait 0.3"); }
            // The regex needs a nonzero first decimal in the alpha, so the loading image is caught
            // partway through its fade, and no HUD exists yet.
            Assert.Matches(@"Loading00\d \[image Loading00\d alpha 0\.[1-9]", game.Shown("Preloader"));
            Assert.DoesNotContain("HUD", game.Screen);
            game.Run("wait 6");
            Assert.DoesNotContain("Loading00", game.Screen);
            string screen = game.Screen;
            // The loaded shooting level shows five ball objects.
            Assert.Equal(5, screen.Split('\n').Count(l => l.Contains("Ball(Clone)")));
            Assert.Contains("Scene EnvironmentTraining", screen);
            Assert.Contains("Shooting", screen);
            Assert.Equal(Gameplay.GamePhase.SHOOTING, Gameplay.GameStateManager.Instance.CurrentPhase);
            Assert.DoesNotContain("Exception", game.Log.ToString());
        }

        [Fact]
        public void ARightSwipeScoresAndAFarOffOneLosesABall()
        {
            Game game = Play("level002", "level002");
            Shoot(game, true);
            Assert.Equal(1, Factory.Get<SessionData>().PerformanceCount);
            Shoot(game, false);
            Assert.Equal(1, Factory.Get<SessionData>().PerformanceCount);
            Assert.Equal(4, Factory.Get<SessionData>().BallCount);
        }

        [Fact]
        public void ThreeStarsShowTheWinPayTheRewardsAndUnlockTheNextLevelOnTheMap()
        {
            Game game = Play("level002", "level002");
            int cash = Factory.Get<PlayerData>().Cash.Value;
            // At most twelve makes, stopping as soon as the closing cut scene starts.
            for (int i = 0; i < 12 && !game.Screen.Contains("Scene VisualNovel"); i++) { Shoot(game, true); }
            while (game.Screen.Contains("Scene VisualNovel")) { game.Run("click Next", "wait 1"); }
            game.Run("wait 3");
            Assert.Contains("Scene Result", game.Screen);
            Assert.Equal(Status.ThreeStar, Factory.Get<PlayerData>().GetProgressionData("level002").starsAcquired);
            Assert.True(Factory.Get<PlayerData>().Cash.Value > cash);
            Assert.True(Factory.Get<PlayerData>().HasProgression("level003"));
            // only the win window, with the stat it raised, the three stars' shines and the cash paid
            string result = game.Shown("Result");
            Assert.Contains("WinText [text \"Shooting Skill Improved\"]", result);
            Assert.DoesNotContain("Lose", result);
            Assert.Contains("Shine3 [image", result);
            Assert.Contains("Value [text \"+" + (Factory.Get<PlayerData>().Cash.Value - cash) + "\"]", game.Shown("CoinRewards"));

            // back on the map, each button shows its own level's progress
            game.Run("click Back", "wait 4");
            // Splitting on the star image name counts the star images on the level002 button;
            // three are expected.
            Assert.Equal(3, game.Shown("level002").Split("image star0").Length - 1);
            Assert.Contains("Number [text \"3\"]", game.Shown("level003"));
            Assert.DoesNotContain("Lock", game.Shown("level003"));
            Assert.Contains("Lock [image lock0", game.Shown("level004"));
        }
    }
}
