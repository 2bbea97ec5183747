/*
 * With the server told through ARENA_REQUIRED_VERSION to demand version 0.11.0, the game must stop
 * at the update popup over the loading screen and never reach a screen with activeScreenLabel.
 */
using System;
using Xunit;

namespace ArenaStars.Tests.Jobs {
    [Collection("jobs")]
    public class ServerCallbackJobTests {
        readonly StandInServerFixture _server;
        public ServerCallbackJobTests(StandInServerFixture server) { _server = server; }

        // A server that requires a newer client stops loading at the update popup.
        [Fact]
        public void AServerRequiringANewerVersionStopsLoadingAtTheUpdatePopup() {
            var run = new GameRun(_server);
            run.ExistingPlayer();
            Environment.SetEnvironmentVariable("ARENA_REQUIRED_VERSION", "0.11.0");
            string output;
            try {
                output = run.Play("wait 8", "screen");
            } finally {
                // Cleared in finally because the server fixture is shared with later job tests.
                Environment.SetEnvironmentVariable("ARENA_REQUIRED_VERSION", null);
            }
            Assert.Contains("titleLabel \"Update required\"", output);
            Assert.Contains("okButtonLabel \"Update\"", output);
            Assert.Contains("LoadingLabel", output);
            Assert.DoesNotContain("activeScreenLabel", output);
        }
    }
}
