using System;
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

        // A promotion to arena 2 not yet shown (the phone's flag): the main screen plays the
        // unlock sequence, which ends in the arena ladder; closing it leaves the new arena up.
        [Fact]
        public void APromotionPastTheFirstArenaEndsInTheArenaLadder() {
            var run = new GameRun(_server);
            run.ExistingPlayer(p => { p.data.tier = p.data.highestTier = 2; p.data.trophies = 450; });
            TinyUtils.SaveDataFile(Path.Combine(run.persistentPath, "newFlags.dat"), new PRIDALIN.ArenaStars.DevicePersistentData { showUnlockedTier = true });
            string output = run.Play("wait 8", "screen", "tap closeButton", "wait 2", "screen");
            Assert.Contains("titleLabel \"Arenas\"", output);
            string home = output.Substring(output.LastIndexOf("trophyCurIcon"));
            Assert.Contains("ArenaLabel \"Castle\"", home);
            Assert.False(TinyUtils.LoadDataFile<PRIDALIN.ArenaStars.DevicePersistentData>(Path.Combine(run.persistentPath, "newFlags.dat")).showUnlockedTier);
        }

        // A phone with no save file: the tutorial greets the player, makes their account under the
        // phone's new guid and plays the scripted battle from home as a regular match of their own
        // team, whose result the server counts and the results popup shows.
        [Fact]
        public void ANewPlayerIsGreetedGetsAnAccountAndPlaysTheScriptedBattle() {
            Environment.SetEnvironmentVariable("ARENA_MATCH_SECONDS", "10");
            var run = new GameRun(_server);
            string output = run.Play("wait 5", "screen", "tap okButton", "wait 1", "tap okButton", "wait 35", "screen");
            Environment.SetEnvironmentVariable("ARENA_MATCH_SECONDS", null);

            Assert.Contains("messageLabel \"Welcome to the arena, Princess!\"", output);
            Assert.Contains("] Scripted battle in progress", output);
            Assert.Contains("resultLabel \"", output);
            var save = TinyUtils.LoadDataFile<TinyPlatformSaveData>(Path.Combine(run.persistentPath, "platform.dat"));
            var players = _server.Players;
            lock (players.sync) {
                var d = players.ByGuid(save.guid).data;
                Assert.Equal(1, d.wins + d.losses + d.draws);
            }
        }
    }
}
