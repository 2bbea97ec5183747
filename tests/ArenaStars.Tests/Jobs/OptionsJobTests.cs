/*
 * Job tests on the options popup. Turning music off must be written into the player's settings on
 * the server and shown again on the next run. The Google Play row must link the signed-in account
 * to the player.
 */
using Xunit;

namespace ArenaStars.Tests.Jobs {
    [Collection("jobs")]
    public class OptionsJobTests {
        readonly StandInServerFixture _server;
        public OptionsJobTests(StandInServerFixture server) { _server = server; }

        [Fact]
        public void MusicTurnedOffInOptionsIsSavedOnTheServerAndStaysOffOnTheNextStart() {
            var run = new GameRun(_server);
            var player = run.ExistingPlayer();
            // Seven seconds pass after the tap, so the settings request reaches the server before
            // its data is read.
            run.Play("wait 5", "tap OptionsButton", "wait 2", "tap MusicButtonInnerDark", "wait 7");
            lock (_server.Players.sync) {
                Assert.False((bool)player.data.settings["musicEnabled"]);
                Assert.True((bool)player.data.settings["soundEnabled"]);
            }
            // A second Play starts the game again, so the dimmed music button can only come from
            // the saved setting.
            string output = run.Play("wait 5", "tap OptionsButton", "wait 2", "screen");
            Assert.Contains("OptionsTitleLabel \"Options\"", output);
            Assert.Contains("MusicButtonInnerDim []", output);
            Assert.DoesNotContain("SoundButtonInnerDim", output);
        }

        [Fact]
        public void GooglePlayRowLinksTheSignedInAccountToThePlayerOnTheServer() {
            // A fresh account name for each run, so no player already linked to it exists on the
            // shared server.
            var run = new GameRun(_server) { googleAccount = "job-" + System.Guid.NewGuid().ToString("N") };
            var player = run.ExistingPlayer();
            string output = run.Play("wait 5", "tap OptionsButton", "wait 2", "tap GooglePlayButton", "wait 3", "screen");
            Assert.Contains("GooglePlayButtonLabel \"Connected\"", output);
            lock (_server.Players.sync) {
                Assert.Equal(run.googleAccount, player.googlePlayId);
                Assert.True(player.data.connectedWithPlatform);
            }
        }
    }
}
