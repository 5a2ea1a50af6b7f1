/*
 * Runs the game against an in-process server on a free loopback port, passing server.Address to
 * Game so the client is pointed at it. The first test boots online, registers, syncs a purchase
 * and a played level, and logs the same player in after a restart. The second makes a request fail
 * and then boots against a server that has no players. The third uses another server version,
 * which blocks the boot.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Common.Utils;
using Garrovio.Data;
using GameServer;
using Xunit;

namespace Garrovio.Tests
{
    public class OnlineTests
    {
        /// <summary>The game server stand-in, in this process, on a free port of 127.0.0.1.</summary>
        internal static Server Start(string version)
        {
            // Binding to port 0 lets the system pick a free port. The probe is stopped so the
            // server can bind that number.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server server = new Server(port, version);
            server.Start();
            return server;
        }

        [Fact]
        public void OnlineBootRegistersSyncsPostsPlayAndPurchaseAndARestartLogsTheSamePlayerIn()
        {
            using (Server server = Start("1.0"))
            {
                // Twelve seconds covers the boot. With the server up, no InternetBlocker is shown.
                Game game = new Game(server: server.Address).Run("wait 12");
                Assert.DoesNotContain("InternetBlocker", game.Screen);
                Assert.Contains("Scene MainMenu", game.Screen);
                Assert.Contains("apiFSM::Idle State", game.Log.ToString());
                int id = Factory.Get<PlayerData>().PlayerID;
                // The fresh server's first registered player gets id 1, and the server stores 100
                // cash for it.
                Assert.Equal(1, id);
                Assert.Equal(100, server.Find(id).Game["cash"]);

                // a ball bought and a level played: the server holds the inventory, purse, energy and progress
                game.Run("click Shop", "wait 1", "click Buy#2", "wait 1", "click Confirm", "wait 2", "click windowTransaction/Close", "wait 1", "click Back", "wait 1");
                Assert.Contains(server.Find(id).Inventory, i => i.ItemName == "Bolang Kalye");
                Assert.Equal(50, server.Find(id).Game["cash"]);
                Factory.Get<PlayerData>().CreateNextLevel("level002", Status.Unlocked);
                game.Run("click Play", "wait 3", "click level002/Select", "wait 1", "click InfoBoard/Play", "wait 3");
                Assert.Equal(5, server.Find(id).Game["energy"]);
                while (game.Screen.Contains("Scene VisualNovel")) { game.Run("click Next", "wait 1"); }
                game.Run("wait 6");
                for (int i = 0; i < 12 && !game.Screen.Contains("Scene VisualNovel"); i++) { LevelTests.Shoot(game, true); }
                while (game.Screen.Contains("Scene VisualNovel")) { game.Run("click Next", "wait 1"); }
                game.Run("wait 3", "click Back", "wait 3");
                Assert.Equal("ThreeStar", server.Find(id).Levels["level002"].Status);
                Assert.Equal(Factory.Get<PlayerData>().Cash.Value, server.Find(id).Game["cash"]);

                // the same player, its inventory from the server (the local shop file is gone)
                game.Session.Quit();
                // The local shop file is deleted after quitting, so the In Use status seen after
                // the restart is expected to come from the server's inventory.
                File.Delete(Path.Combine(game.Data, "ShopData", "ShopDataFile.json"));
                game = game.Restart().Run("wait 12", "click Shop", "wait 1");
                Assert.Equal(id, Factory.Get<PlayerData>().PlayerID);
                // There is still one player, so the restart logged in instead of registering a new
                // one.
                Assert.Equal(1, server.PlayerCount);
                Assert.Contains("Status [text \"In Use\"]", game.Screen.Substring(game.Screen.IndexOf("Bolang Kalye")));
                Assert.DoesNotContain("Exception", game.Log.ToString());
            }
        }

        [Fact]
        public void AFailedPostGoesBackToIdleAndAPlayerTheServerLostRegistersAgain()
        {
            Game game;
            using (Server server = Start("1.0"))
            {
                // The server is disposed when this block ends, so the purchase below gets no
                // answer and logs an error.
                game = new Game(server: server.Address).Run("wait 12");
            }
            game.Run("click Shop", "wait 1", "click Buy#2", "wait 1", "click Confirm", "wait 3");
            Assert.Contains("ERROR", game.Log.ToString());
            // The last state-machine line in the log must be the idle state reached after the
            // failure.
            Assert.EndsWith("apiFSM::Idle State", game.Log.ToString().Split('\n').Last(l => l.Contains("apiFSM")));

            game.Session.Quit();
            using (Server server = Start("1.0"))
            {
                // A new server on the same data folder has no players, so the client registers
                // again and the server's cash must match the local cash.
                game = new Game(game.Data, server.Address).Run("wait 12");
                Assert.Contains("apiFSM::Idle State", game.Log.ToString());
                Assert.Equal(1, server.PlayerCount);
                Assert.Equal(Factory.Get<PlayerData>().Cash.Value, server.Find(Factory.Get<PlayerData>().PlayerID).Game["cash"]);
            }
        }

        [Fact]
        public void AnotherServerVersionShowsTheVersionBlockerAndStops()
        {
            using (Server server = Start("2.0"))
            {
                // Version 2.0 differs from the 1.0 the other tests run.
                Game game = new Game(server: server.Address).Run("wait 15");
                Assert.Contains("VersionBlocker", game.Screen);
                Assert.DoesNotContain("Scene MainMenu", game.Screen);
                // Boot stops before the player data check, so the server registers no one.
                Assert.DoesNotContain("apiFSM::Check PlayerData State", game.Log.ToString());
                Assert.Equal(0, server.PlayerCount);
            }
        }
    }
}
