extern alias server;
using Xunit;

namespace ArenaStars.Tests.Jobs {
    [Collection("jobs")]
    public class QuestsJobTests {
        readonly StandInServerFixture _server;
        public QuestsJobTests(StandInServerFixture server) { _server = server; }

        // The Victory quest ended with its first step (50 gold) reached: home shows its prize,
        // a tap claims it, and the next quest shows with its timer. Home also shows the daily
        // crowns once an arena-1 win unlocked them.
        [Fact]
        public void APlayerClaimsTheRewardOfTheirEndedQuest() {
            var run = new GameRun(_server);
            var player = run.ExistingPlayer(p => {
                p.data.softCurrency = 100;
                p.data.tier = 1;
                p.data.stats.Add(new server::StandInServer.PlayerStat { stat = server::StandInServer.E.StatArena1PlusWins, value = 1 });
                p.data.dailyCrownsData.currentCrowns = 4;
                p.data.quests[0].level = 1;
                p.data.quests[0].endTime = _server.Players.Now - 60;
            });
            string output = run.Play("wait 5", "screen", "tap QuestPrizeBackingDark", "wait 3", "screen");
            Assert.Contains("BountiesLabel \"4/10\"", output);
            int claimed = output.IndexOf("softCurVal \"150\"");
            Assert.True(claimed > 0, output);
            string before = output.Substring(0, claimed), after = output.Substring(claimed);
            Assert.Contains("QuestTitleLabel \"Victory\"", before);
            Assert.Contains("QuestPrize [Icon_Reward_Coins]", before);
            Assert.DoesNotContain("InProgressFillLabel", before);
            Assert.Contains("QuestTitleLabel \"Upgrader\"", after);
            Assert.Contains("InProgressTimeLabel \"Ends in", after);
            var players = _server.Players;
            lock (players.sync) {
                var data = players.ById(player.data.id).data;
                Assert.Equal(150, data.softCurrency);
                Assert.True(data.quests[0].collected);
            }
        }
    }
}
