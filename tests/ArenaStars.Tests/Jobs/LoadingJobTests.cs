using System.IO;
using Xunit;

namespace ArenaStars.Tests.Jobs {
    [Collection("jobs")]
    public class LoadingJobTests {
        readonly StandInServerFixture _server;
        public LoadingJobTests(StandInServerFixture server) { _server = server; }

        [Fact]
        public void AReturningPlayerReachesTheHomeScreenWithTheirCurrencies() {
            var run = new GameRun(_server);
            run.ExistingPlayer(p => { p.data.softCurrency = 1234; p.data.hardCurrency = 56; });
            string output = run.Play("wait 5", "screen");
            Assert.Contains("softCurVal \"1,234\"", output);
            Assert.Contains("hardCurVal \"56\"", output);
            Assert.Contains("activeScreenLabel \"Home\"", output);
        }

        // A phone with no save file: the tutorial greets the player, makes their account under the
        // phone's new guid and goes looking for the scripted battle from home.
        [Fact]
        public void ANewPlayerIsGreetedGetsAnAccountAndIsSentToTheScriptedBattle() {
            var run = new GameRun(_server);
            string output = run.Play("wait 5", "screen", "tap okButton", "wait 1", "tap okButton", "wait 4");

            Assert.Contains("messageLabel \"Welcome to the arena, Princess!\"", output);
            Assert.Contains("] Searching for the scripted battle", output);
            var save = TinyUtils.LoadDataFile<TinyPlatformSaveData>(Path.Combine(run.persistentPath, "platform.dat"));
            var players = _server.Players;
            lock (players.sync) {
                Assert.NotNull(players.ByGuid(save.guid));
            }
        }
    }
}
