using Xunit;

namespace ArenaStars.Tests.Jobs {
    [Collection("jobs")]
    public class QuestsJobTests {
        readonly StandInServerFixture _server;
        public QuestsJobTests(StandInServerFixture server) { _server = server; }

        // The Victory quest ended with its first step (50 gold) reached: home shows its prize,
        // a tap claims it, and the next quest shows with its timer.
        [Fact]
        public void APlayerClaimsTheRewardOfTheirEndedQuest() {
            var run = new GameRun(_server);
            var player = run.ExistingPlayer(p => {
                p.data.softCurrency = 100;
                p.data.quests[0].level = 1;
                p.data.quests[0].endTime = _server.Players.Now - 60;
            });
            string output = run.Play("wait 5", "screen", "tap QuestPrizeBackingDark", "wait 3", "screen");
            int claimed = output.IndexOf("softCurVal \"150\"");
            Assert.True(claimed > output.IndexOf("QuestPrize [Icon_Reward_Coins]"), output);
            Assert.True(output.IndexOf("QuestTitleLabel \"Victory\"") < claimed, output);
            Assert.Contains("QuestTitleLabel \"Upgrader\"", output.Substring(claimed));
            Assert.Contains("InProgressTimeLabel \"Ends in", output.Substring(claimed));
            var players = _server.Players;
            lock (players.sync) {
                var data = players.ById(player.data.id).data;
                Assert.Equal(150, data.softCurrency);
                Assert.True(data.quests[0].collected);
            }
        }
    }
}
