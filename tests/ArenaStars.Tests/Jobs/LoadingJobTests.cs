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
    }
}
