extern alias server;
using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using CardInst = server::StandInServer.CardInst;

namespace ArenaStars.Tests.Jobs {
    [Collection("jobs")]
    public class MatchJobTests {
        readonly StandInServerFixture _server;
        public MatchJobTests(StandInServerFixture server) { _server = server; }

        // Play, the versus, a fireball cast by a touch on the arena and a knight summoned (each
        // played card makes way for the next), the result, and home with what the server counted.
        [Fact]
        public void APlayerPlaysAMatchFromPlayToTheResults() {
            Environment.SetEnvironmentVariable("ARENA_MATCH_SECONDS", "20");
            var run = new GameRun(_server);
            var player = run.ExistingPlayer(p => {
                p.data.tier = p.data.highestTier = 1;
                p.data.trophies = 100;
                p.data.cards.Add(new CardInst { cardDefId = 20 });
                p.data.teams.ForEach(t => t.equippedCardsDefIds = new[] { 20, 12, 13, 11 });
            });
            string output = run.Play("wait 5", "tap PlayButton", "wait 4", "screen", "wait 10",
                "tap Sprite", "touch 360 640", "wait 1", "screen", "tap Sprite", "wait 1", "screen",
                "wait 33", "screen", "tap continueButton", "wait 4", "screen");
            Environment.SetEnvironmentVariable("ARENA_MATCH_SECONDS", null);

            int versus = output.IndexOf("RightPlayerName \"Tester\"");
            int cast = output.IndexOf("Sprite [Portrait_Knight]");
            Assert.True(versus >= 0 && output.Contains("LeftPlayerName \"Rival\""));
            Assert.True(cast > versus, "the fireball was not cast");
            Assert.True(output.IndexOf("Sprite [Spell_Fireball]", cast) > cast, "the knight was not summoned");
            Assert.Contains("StatusLabel \"Fight!\"", output);
            Assert.DoesNotContain("Exception", output);

            var players = _server.Players;
            lock (players.sync) {
                var d = player.data;
                Assert.Equal(1, d.wins + d.losses + d.draws);
                Assert.Contains("resultLabel \"" + (d.wins == 1 ? "Victory!" : d.losses == 1 ? "Defeat" : "Draw") + "\"", output);
                Assert.Contains("trophiesLabel \"" + (d.trophies > 100 ? "+" : "") + (d.trophies - 100) + "\"", output);
                Assert.Equal(d.wins == 1, output.Contains("chestLabel"));
                string home = output.Substring(output.LastIndexOf("trophyCurIcon"));
                Assert.Contains("trophyCurVal \"" + d.trophies + "\"", home);
                Assert.Contains("activeScreenLabel \"Home\"", home);
                Assert.Equal(d.chests.Count, Regex.Matches(home, @"ChestIcon \[Chest_").Count);
            }
        }

        // A match left mid-way and a quick restart: the left match is lost as the next one is
        // reserved (100 - 20 trophies), and the next one's popup shows its own change from there.
        [Fact]
        public void AQuickRestartAfterALeftMatchShowsTheNextMatchsOwnTrophies() {
            Environment.SetEnvironmentVariable("ARENA_MATCH_SECONDS", "20");
            var run = new GameRun(_server);
            var player = run.ExistingPlayer(p => { p.data.tier = p.data.highestTier = 1; p.data.trophies = 100; });
            run.Play("wait 5", "tap PlayButton", "wait 12");
            string output = run.Play("wait 5", "tap PlayButton", "wait 50", "screen");
            Environment.SetEnvironmentVariable("ARENA_MATCH_SECONDS", null);

            lock (_server.Players.sync) {
                long change = player.data.trophies - 80;
                Assert.Equal(2, player.data.wins + player.data.losses + player.data.draws);
                Assert.Contains("trophiesLabel \"" + (change > 0 ? "+" : "") + change + "\"", output);
            }
        }

        // The match side goes down mid-match (a server of the test's own): the game's one rejoin
        // fails, and the player is back home with the connection-lost popup and no reconnect notice.
        [Fact]
        public void AMatchWhoseServerGoesDownEndsAtHomeWithTheConnectionLostPopup() {
            using var server = new StandInServerFixture();
            var run = new GameRun(server);
            run.ExistingPlayer(p => p.data.tier = p.data.highestTier = 1);
            Task<string> play = Task.Run(() => run.Play("wait 5", "tap PlayButton", "wait 20", "screen", "wait 40", "screen"));
            Thread.Sleep(25000);
            server.match.Stop();

            string output = play.Result;
            int fight = output.IndexOf("StatusLabel \"Fight!\"");
            Assert.True(fight >= 0, "the match had not started");
            string home = output.Substring(fight);
            Assert.Contains("activeScreenLabel \"Home\"", home);
            Assert.Contains("titleLabel \"Connection lost\"", home);
            Assert.Contains("messageLabel \"The connection to the match was lost.\"", home);
            Assert.DoesNotContain("ReconnectContainer", output.Substring(output.LastIndexOf("trophyCurIcon")));
            Assert.DoesNotContain("Exception", output);
        }
    }
}
