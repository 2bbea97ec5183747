/*
 * Job tests that play the game against StandInServer through GameRun. ExistingPlayer edits the
 * player's saved data before the run, and Play executes a script of wait, tap and screen commands
 * and returns the logged text, where screen dumps each labelled widget with its text. The tests
 * assert on that text and on the server's player data. That data is read under Players.sync
 * because the server changes it from its own threads. The "jobs" collection shares the server
 * fixture across classes and runs them one at a time.
 */
extern alias server;
using Xunit;
using ChestInst = server::StandInServer.ChestInst;
using Players = server::StandInServer.Players;

namespace ArenaStars.Tests.Jobs {
    [Collection("jobs")]
    public class ChestsJobTests {
        readonly StandInServerFixture _server;
        public ChestsJobTests(StandInServerFixture server) { _server = server; }

        [Fact]
        public void AChestStartsUnlockingFromItsInfoPopupAndOpensForGemsWithItsRewards() {
            var run = new GameRun(_server);
            var player = run.ExistingPlayer(p => {
                p.data.tier = 1;
                p.data.hardCurrency = 100;
                p.data.chests.Clear();
                // A def-2 chest not yet started, and a def-1 chest whose unlock time passed five
                // seconds ago.
                p.data.chests.Add(new ChestInst { id = _server.Players.NewChestId(), chestDefId = 2, tier = 1 });
                p.data.chests.Add(new ChestInst { id = _server.Players.NewChestId(), chestDefId = 1, tier = 1, openedAfterUnixTime = _server.Players.Now - 5 });
            });
            // The first slot tap and BuyButton start the def-2 chest, showing its time and then
            // Chest unlocking. The second slot tap and BuyButton rush it open for gems.
            string output = run.Play("wait 5", "tap CmpChestSlot(Clone)", "wait 2", "screen", "tap BuyButton", "wait 2", "screen",
                "tap CmpChestSlot(Clone)", "wait 2", "tap BuyButton", "wait 8", "screen", "tap OffscreenAutomatedTestButton", "wait 2", "screen");
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("TimeLabel \"Unlocks in 3h 0m\"", output);
            Assert.Contains("StateLabel \"Chest unlocking\"", output);
            Assert.Contains("StateLabel \"Open\"", output);
            Assert.Contains("nameLabel \"Silver Chest\"", output);
            lock (_server.Players.sync) {
                // Only the def-1 chest remains, and 100 − 82 = 18 gems were spent on the rush.
                Assert.Equal(1, Assert.Single(player.data.chests).chestDefId);
                Assert.Equal(82, player.data.hardCurrency);
                Assert.True(player.data.softCurrency > 1000);
                // The top bar shows gold with group separators, so the expected label uses the
                // same N0 format.
                Assert.Contains($"softCurVal \"{player.data.softCurrency:N0}\"", output);
            }
            Assert.Contains("hardCurVal \"82\"", output);
        }

        // Opening a locked chest now with too few gems: the not-enough popup comes up at once, over the chest's popup.
        [Fact]
        public void TooFewGemsToRushAChestAreToldOverItsPopup() {
            var run = new GameRun(_server);
            var player = run.ExistingPlayer(p => {
                p.data.tier = 1;
                p.data.hardCurrency = 0;
                p.data.chests.Clear();
                p.data.chests.Add(new ChestInst { id = _server.Players.NewChestId(), chestDefId = 2, tier = 1 });
                // This time the def-1 chest is still unlocking, an hour from its end, and the
                // player has no gems.
                p.data.chests.Add(new ChestInst { id = _server.Players.NewChestId(), chestDefId = 1, tier = 1, openedAfterUnixTime = _server.Players.Now + 3600 });
            });
            string output = run.Play("wait 5", "tap CmpChestSlot(Clone)", "wait 2", "tap BuyButton", "wait 1", "screen");
            // Only the last screen dump is searched, so the not-enough popup must still be showing
            // at that point.
            string shown = output.Substring(output.LastIndexOf("activeScreenLabel"));
            Assert.Contains("titleLabel \"Not enough gems\"", shown);
            Assert.Contains("BuyButton", shown);
            lock (_server.Players.sync) {
                // The def-2 chest was never started.
                Assert.Equal(0, player.data.chests[0].openedAfterUnixTime);
            }
        }

        // The first-chest tutorial waits for the training chest itself: starting another chest
        // (which locks the training one) does not tell the player it is ready.
        [Fact]
        public void TheFirstChestTutorialWaitsForTheTrainingChestNotAnotherOne() {
            var run = new GameRun(_server);
            // One training battle won brings up the first-chest tutorial; the training chest sits
            // behind a def-1 chest in the list.
            run.ExistingPlayer(p => {
                p.data.trainingBattlesWon = 1;
                p.data.chests.Clear();
                p.data.chests.Add(new ChestInst { id = _server.Players.NewChestId(), chestDefId = 1 });
                p.data.chests.Add(new ChestInst { id = _server.Players.NewChestId(), chestDefId = Players.FIRST_CHEST_DEF_ID });
            });
            // okButton dismisses the tutorial message; then the first slot's chest is started,
            // which locks the training chest.
            string output = run.Play("wait 5", "screen", "tap okButton", "wait 1", "tap CmpChestSlot(Clone)", "wait 2", "tap BuyButton", "wait 3", "screen");
            Assert.Contains("messageLabel \"You won a chest! Tap it to start unlocking it.\"", output);
            Assert.Contains("StateLabel \"Chest unlocking\"", output);
            Assert.DoesNotContain("Your chest is ready", output);
        }
    }
}
