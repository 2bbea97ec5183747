/*
 * The news, profile and trophy buttons on the top bar each open their popup in turn. The dumps
 * must show the news text, the player's name, trophies and arena, and the arena ladder with Meadow
 * and Castle.
 */
using Xunit;

namespace ArenaStars.Tests.Jobs {
    [Collection("jobs")]
    public class TopBarJobTests {
        readonly StandInServerFixture _server;
        public TopBarJobTests(StandInServerFixture server) { _server = server; }

        [Fact]
        public void TheTopBarOpensTheDevNewsTheProfileAndTheArenaLadder() {
            var run = new GameRun(_server);
            // Tier 1 and 120 trophies set what the profile popup must show.
            run.ExistingPlayer(p => { p.data.tier = 1; p.data.trophies = 120; });
            string output = run.Play("wait 5", "tap NewsButton", "wait 2", "screen", "tap closeButton", "wait 2",
                "tap ProfileTab", "wait 2", "screen", "tap closeButton", "wait 2", "tap trophyCurIcon", "wait 2", "screen");
            Assert.Contains("ContentLabel \"Welcome to the arena. Good luck in your battles!\"", output);
            Assert.Contains("nameLabel \"Tester\"", output);
            Assert.Contains("trophiesLabel \"120\"", output);
            Assert.Contains("arenaLabel \"Meadow\"", output);
            Assert.Contains("titleLabel \"Arenas\"", output);
            Assert.Contains("titleLabel \"Castle\"", output);
        }
    }
}
