extern alias server;
using Xunit;

namespace ArenaStars.Tests.Jobs {
    [Collection("jobs")]
    public class CrownsJobTests {
        readonly StandInServerFixture _server;
        public CrownsJobTests(StandInServerFixture server) { _server = server; }

        // The daily crowns met: a tap on the crowns opens the crown chest's info, its button
        // collects it, and its rewards show as an opened chest's, the currencies up.
        [Fact]
        public void APlayerCollectsTheDailyCrownsChest() {
            var run = new GameRun(_server);
            var player = run.ExistingPlayer(p => {
                p.data.tier = 1;
                p.data.stats.Add(new server::StandInServer.PlayerStat { stat = server::StandInServer.E.StatArena1PlusWins, value = 1 });
                p.data.dailyCrownsData.currentCrowns = 10;
            });
            string output = run.Play("wait 5", "tap BountiesContainer", "wait 2", "screen", "tap BuyButton", "wait 8", "screen",
                "tap OffscreenAutomatedTestButton", "wait 2", "screen");
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("TitleLabel \"Crown Chest\"", output);
            Assert.Contains("nameLabel \"Crown Chest\"", output);
            lock (_server.Players.sync) {
                Assert.True(player.data.dailyCrownsData.collected);
                Assert.True(player.data.softCurrency > 1000);
                Assert.Contains($"softCurVal \"{player.data.softCurrency:N0}\"", output);
            }
        }
    }
}
