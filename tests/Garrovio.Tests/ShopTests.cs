using System.Linq;
using System.Reflection;
using Common.Utils;
using Garneto;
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
            Assert.Equal("BolangKalye", Factory.Get<BallDataManager>().GetBallData(Factory.Get<PlayerData>().BallEquipped).BallPrefab.name);

            game = game.Restart().Boot().Run("click Shop", "wait 1");
            Assert.Contains("CoinsText [text \"50\"]", game.Screen);
            Assert.Equal(BallType.STREET, Factory.Get<PlayerData>().BallEquipped);
            Assert.Equal("In Use", Status("Bolang Kalye"));
            Assert.Equal("Equip", Status("Bolang 143"));
            Press(game, "Bolang 143", "Buy");
            Assert.Equal(BallType.DEFAULT, Factory.Get<PlayerData>().BallEquipped);
            Assert.Equal("Equip", Status("Bolang Kalye"));
            Assert.DoesNotContain("Exception", game.Log.ToString());
        }

        [Fact]
        public void IAPPopupListsThePearlPacksAndAPurchaseGrantsNothing()
        {
            Game game = new Game().Boot();
            // offline (the InternetBlocker's Continue), the popup says so and lists nothing
            S88Signals.ON_POPUP_SHOP_IAP.ClearParameters();
            S88Signals.ON_POPUP_SHOP_IAP.Dispatch();
            game.Run("wait 1");
            Assert.Contains("NoInternet [text \"No internet connection\"]", game.Screen);
            Assert.DoesNotContain("Pack(Clone)", game.Screen);
            game.Run("click PopupIAP/Close", "wait 1");
            Assert.DoesNotContain("Scene PopupIAP", game.Screen);

            // with the connection back (no server runs here, so the test clears the offline flag)
            typeof(BarangayDataHandler).GetField("offlineMode", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Factory.Get<BarangayDataHandler>(), false);
            S88Signals.ON_POPUP_SHOP_IAP.Dispatch();
            game.Run("wait 2");
            Assert.Equal(2, game.Screen.Split('\n').Count(l => l.Contains("Pack(Clone)")));
            Assert.Contains("Name [text \"pouch_of_gems\"]", game.Screen);
            Assert.Contains("Value [text \"60\"]", game.Screen);
            Assert.Contains("Price [text \"0.99 XXX\"]", game.Screen);

            game.Run("click Purchase", "wait 1");
            Assert.Contains("pouch_of_gems not paid, nothing granted", game.Log.ToString());
            Assert.Equal(100, Factory.Get<PlayerData>().Cash.Value);
            Assert.Equal(10, Factory.Get<PlayerData>().Pearls.Value);
            game.Run("click PopupIAP/Close", "wait 1");
            Assert.DoesNotContain("Scene PopupIAP", game.Screen);
            Assert.DoesNotContain("Exception", game.Log.ToString());
        }
    }
}
