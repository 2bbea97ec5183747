extern alias server;
using System.Collections.Generic;
using Xunit;

namespace ArenaStars.Tests.Jobs {
    [Collection("jobs")]
    public class CrownsJobTests {
        readonly StandInServerFixture _server;
        public CrownsJobTests(StandInServerFixture server) { _server = server; }

        static void PastArenaOneWin(server::StandInServer.Player p, int crowns) {
            p.data.tier = 1;
            p.data.stats.Add(new server::StandInServer.PlayerStat { stat = server::StandInServer.E.StatArena1PlusWins, value = 1 });
            p.data.dailyCrownsData.currentCrowns = crowns;
        }

        // The daily crowns met: a tap on the crowns opens the crown chest's info, its button
        // collects it, and its rewards show as an opened chest's, the currencies up.
        [Fact]
        public void APlayerCollectsTheDailyCrownsChest() {
            var run = new GameRun(_server);
            var player = run.ExistingPlayer(p => PastArenaOneWin(p, 10));
            // A tap past each reward of the chest (as many as it may hold), then home.
            var lines = new List<string> { "wait 5", "tap BountiesContainer", "wait 2", "screen", "tap BuyButton", "wait 8", "screen" };
            for (int i = 0; i < 6; i++) {
                lines.AddRange(new[] { "tap OffscreenAutomatedTestButton", "wait 2" });
            }
            lines.Add("screen");
            string output = run.Play(lines.ToArray());
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("TitleLabel \"Crown Chest\"", output);
            Assert.Contains("nameLabel \"Crown Chest\"", output);
            lock (_server.Players.sync) {
                Assert.True(player.data.dailyCrownsData.collected);
                Assert.True(player.data.softCurrency > 1000);
                Assert.Contains($"softCurVal \"{player.data.softCurrency:N0}\"", output);
            }
        }

        // Crowns still missing: the chest tells how many, and has no button to collect it.
        [Fact]
        public void TheCrownChestTellsTheCrownsLeftAndCannotBeCollectedBefore() {
            var run = new GameRun(_server);
            var player = run.ExistingPlayer(p => PastArenaOneWin(p, 7));
            string output = run.Play("wait 5", "tap BountiesContainer", "wait 2", "screen", "tap BuyButton", "wait 2");
            Assert.Contains("CanContainLabel \"3 crowns left\"", output);
            Assert.Contains("no active object named BuyButton", output);
            lock (_server.Players.sync) {
                Assert.False(player.data.dailyCrownsData.collected);
            }
        }
    }
}
