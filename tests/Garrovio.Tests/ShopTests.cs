/*
 * Checks the ball shop and the in-app purchase popup through the scripted Game runner. The helpers
 * find a shop row by its item data, because the rows are clones that share a name, and they press
 * that row's buttons or read its status text directly. One test buys and equips a ball with coins,
 * restarts on the same data to see it kept, and has a ball that costs too much refused. The other
 * test starts a local GameServer, reaches the popup from the out-of-balls window and checks that a
 * purchase that is not paid grants nothing.
 */
using System.Linq;
using Common.Utils;
using Garrovio.Data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Garrovio.Tests
{
    public class ShopTests
    {
        /// <summary>The shop's row of a ball: the rows are clones of one template, all named alike.</summary>
        private static BBShopItem Row(string ball)
        {
            // Single throws if no row, or more than one row, carries that item name.
            return Object.FindObjectsOfType<BBShopItem>().Single(r => r.getItemData.itemName == ball);
        }

        /// <summary>What `click` does to one row's button.</summary>
        private static void Press(Game game, string ball, string button)
        {
            Row(ball).transform.Find(button).GetComponent<UnityEngine.UI.Button>().Press();
            game.Run("wait 1");
        }

        private static string Status(string ball) { return Row(ball).transform.Find("Owned/Status").GetComponent<Text>().text; }

        [Fact]
        public void BuyingABallWithCoinsChargesEquipsAndKeepsItAfterARestartAndATooDearOneIsRefused()
        {
            Game game = new Game().Boot().Run("click Shop", "wait 1");
            Assert.Contains("Name [text \"Bolang Kalye\"]", game.Screen);
            Assert.Contains("Pearl [image pearl alpha 1]", game.Screen);

            // too dear: greyed out; its Buy, asked anyway, shows Insufficient and charges nothing
            Assert.False(Row("Bolang Ginto").transform.Find("Buy").GetComponent<UnityEngine.UI.Button>().interactable);
            Row("Bolang Ginto").Purchase();
            game.Run("wait 1");
            Assert.Contains("Message [text \"Insufficient Funds\"]", game.Screen);
            game.Run("click windowTransaction/Close", "wait 1");
            Assert.DoesNotContain("windowTransaction", game.Screen);

            Press(game, "Bolang Kalye", "Buy");
            Assert.Contains("Message [text \"Bolang Kalye\"]", game.Screen);
            game.Run("click Confirm", "wait 2");
            Assert.Contains("Message [text \"Transaction Success\"]", game.Screen);
            Assert.Contains("CoinsText [text \"50\"]", game.Screen);
            Assert.Equal("In Use", Status("Bolang Kalye"));
            Assert.Equal(BallType.STREET, Factory.Get<PlayerData>().BallEquipped);
            // The equipped ball type resolves through BallDataManager to the BolangKalye prefab.
            Assert.Equal("BolangKalye", Factory.Get<BallDataManager>().GetBallData(Factory.Get<PlayerData>().BallEquipped).BallPrefab.name);

            // The restart runs on the same data folder, so the coins, ownership and equipped ball
            // must all survive it.
            game = game.Restart().Boot().Run("click Shop", "wait 1");
            Assert.Contains("CoinsText [text \"50\"]", game.Screen);
            Assert.Equal(BallType.STREET, Factory.Get<PlayerData>().BallEquipped);
            Assert.Equal("In Use", Status("Bolang Kalye"));
            Assert.Equal("Equip", Status("Bolang 143"));
            // Buy on a ball that reads Equip switches the equipped ball at once, with no confirm
            // step, and the previous ball reads Equip again.
            Press(game, "Bolang 143", "Buy");
            Assert.Equal(BallType.DEFAULT, Factory.Get<PlayerData>().BallEquipped);
            Assert.Equal("Equip", Status("Bolang Kalye"));
            Assert.DoesNotContain("Exception", game.Log.ToString());
        }

        [Fact]
        public void IAPPopupFromTheSecondWindShortOfPearlsListsThePearlPacksAndAPurchaseGrantsNothing()
        {
            // The using block disposes the server when the test ends, even after a failed
            // assertion.
            using (GameServer.Server server = OnlineTests.Start("1.0"))
            {
                // online, out of balls with too few pearls for the second wind: Keep Playing opens the popup
                Game game = LevelTests.Play(new Game(server: server.Address).Run("wait 12"), "level002", false, "level002");
                PlayerData player = Factory.Get<PlayerData>();
                player.Pearls.Value = 0;
                for (int i = 0; i < 6 && !game.Screen.Contains("EndNow [button]"); i++) { LevelTests.Shoot(game, false); }
                game.Run("click KeepPlaying", "wait 3");
                // Counts screen lines naming a pack clone: exactly two packs are listed.
                Assert.Equal(2, game.Screen.Split('\n').Count(l => l.Contains("Pack(Clone)")));
                Assert.Contains("Name [text \"pouch_of_gems\"]", game.Screen);
                Assert.Contains("Value [text \"60\"]", game.Screen);
                Assert.Contains("Price [text \"0.99 XXX\"]", game.Screen);

                int cash = player.Cash.Value;
                game.Run("click Purchase", "wait 1");
                // The unpaid purchase is only logged; cash and pearls are left as they were.
                Assert.Contains("pouch_of_gems not paid, nothing granted", game.Log.ToString());
                Assert.Equal(cash, player.Cash.Value);
                Assert.Equal(0, player.Pearls.Value);

                // closed, the second wind is back and End Now ends the level
                game.Run("click PopupIAP/Close", "wait 1", "click EndNow", "wait 6");
                Assert.DoesNotContain("Scene PopupIAP", game.Screen);
                while (game.Screen.Contains("Scene VisualNovel")) { game.Run("click Next", "wait 1"); }
                game.Run("wait 3");
                Assert.Contains("Scene Result", game.Screen);
                Assert.DoesNotContain("Exception", game.Log.ToString());
            }
        }
    }
}
