/*
 * Drives a played level through the scripted Game runner and checks the pause window and the
 * out-of-balls window. Each step sends text commands with Run and then reads back the rendered
 * screen text, the log, Time.timeScale and the PlayerData and SessionData instances held by
 * Factory. The first test pauses, resumes and quits to the level map. The second runs out of balls
 * again and again, paying rising pearl prices until it is short, then takes the video path and
 * ends the level.
 */
using Common.Utils;
using Garrovio.Data;
using Xunit;

namespace Garrovio.Tests
{
    public class PauseTests
    {
        [Fact]
        public void PauseOpensTheQuitWindowResumeGoesOnAndQuitReturnsToTheMap()
        {
            Game game = LevelTests.Play("level002", "level002");
            game.Run("click Pause", "wait 1");
            Assert.Contains("QuitWindow", game.Screen);
            // A time scale of 0 shows that the game itself is frozen, not just covered by the
            // window; Resume must set it back to 1.
            Assert.Equal(0f, UnityEngine.Time.timeScale);
            game.Run("click Resume", "wait 1");
            Assert.DoesNotContain("QuitWindow", game.Screen);
            Assert.Equal(1f, UnityEngine.Time.timeScale);

            // Escape opens the same quit window as the Pause button, Quit then Yes confirms, and
            // the three-second wait lets the scene change finish.
            game.Run("key Escape", "wait 1", "click Quit", "click Yes", "wait 3");
            Assert.Contains("Scene LevelMapSelection", game.Screen);
            Assert.DoesNotContain("Scene GameKernel", game.Screen);
        }

        /// <summary>Out of balls again and again: the price goes 1, 1, 2, 3, 5 pearls; short of pearls the IAP popup
        /// opens; Watch Video (no ad ever shows) gives the ball back at once; End Now gives the results.</summary>
        [Fact]
        public void SecondWindPricesRiseShortOfPearlsOpensTheShopTheVideoGivesABallAndEndNowEndsTheLevel()
        {
            Game game = LevelTests.Play("level002", "level002");
            PlayerData player = Factory.Get<PlayerData>();
            SessionData session = Factory.Get<SessionData>();
            // Seven pearls pay exactly 1 + 1 + 2 + 3, so the fifth time, priced 5, finds none
            // left.
            player.Pearls.Value = 7;
            void OutOfBalls()
            {
                // Misses at most six shots and stops as soon as End Now shows, because that button
                // marks the out-of-balls window; the cap keeps a broken flow from looping forever.
                for (int i = 0; i < 6 && !game.Screen.Contains("EndNow [button]"); i++) { LevelTests.Shoot(game, false); }
                Assert.Contains("EndNow [button]", game.Screen);
                Assert.Equal(0f, UnityEngine.Time.timeScale);
            }
            foreach (int price in new[] { 1, 1, 2, 3 })
            {
                OutOfBalls();
                Assert.Contains("Price [text \"" + price + "\"]", game.Screen);
                int pearls = player.Pearls.Value;
                game.Run("click KeepPlaying", "wait 2");
                // Each Keep Playing takes exactly the shown price; at price 2 with 5 pearls left,
                // for example, 3 remain.
                Assert.Equal(pearls - price, player.Pearls.Value);
                Assert.Equal(1, session.BallCount);
                Assert.Equal(1f, UnityEngine.Time.timeScale);
            }

            // 5 pearls asked, none left: the IAP popup, and the window stays
            OutOfBalls();
            Assert.Contains("Price [text \"5\"]", game.Screen);
            game.Run("click KeepPlaying", "wait 2");
            Assert.Contains("Scene PopupIAP", game.Screen);
            Assert.Contains("EndNow [button]", game.Screen);
            // The refused purchase leaves the pearls at zero, and End Now is still on screen
            // behind the popup.
            Assert.Equal(0, player.Pearls.Value);
            game.Run("click Close", "wait 1");
            Assert.DoesNotContain("Scene PopupIAP", game.Screen);

            // no ad shows, so the code grants the ball on the next frame
            game.Run("click WatchVideo", "wait 2");
            Assert.Contains("ADS Played: 1", game.Log.ToString());
            Assert.Equal(1, session.BallCount);
            Assert.DoesNotContain("EndNow [button]", game.Screen);
            OutOfBalls();
            // The price has moved on from 5 to 8 even though the fifth outing was paid for by the
            // video and not with pearls.
            Assert.Contains("Price [text \"8\"]", game.Screen);

            game.Run("click EndNow", "wait 6");
            // Visual novel scenes may come between the level and the results, so Next is clicked
            // until none is left.
            while (game.Screen.Contains("Scene VisualNovel")) { game.Run("click Next", "wait 1"); }
            game.Run("wait 3");
            Assert.Contains("Scene Result", game.Screen);
            Assert.Contains("LoseText [text \"More Practice\"]", game.Shown("Lose"));
            Assert.DoesNotContain("Win [", game.Screen);
            Assert.DoesNotContain("EndNow [button]", game.Screen);
            Assert.DoesNotContain("Exception", game.Log.ToString());
        }
    }
}
