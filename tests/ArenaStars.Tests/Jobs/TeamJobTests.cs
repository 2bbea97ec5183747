/*
 * Job tests on the team screen. One upgrades a card from its slot, swaps another card into that
 * slot and checks what the server saved. The other tries an upgrade the player cannot pay for.
 */
extern alias server;
using Xunit;
using CardInst = server::StandInServer.CardInst;

namespace ArenaStars.Tests.Jobs {
    [Collection("jobs")]
    public class TeamJobTests {
        readonly StandInServerFixture _server;
        public TeamJobTests(StandInServerFixture server) { _server = server; }

        [Fact]
        public void AKnightUpgradedFromItsSlotAndTheMageSwappedIntoItAreSaved() {
            var run = new GameRun(_server);
            var player = run.ExistingPlayer(p => {
                // Progress 5 on card 11 is enough for an upgrade, and card 15 is added so the team
                // can hold 11, 12, 13 and 15.
                p.data.cards.Find(c => c.cardDefId == 11).progress = 5;
                p.data.cards.Add(new CardInst { cardDefId = 15 });
                p.data.teams.ForEach(t => t.equippedCardsDefIds = new[] { 11, 12, 13, 15 });
            });
            // The first line runs the upgrade of card 11, the second swaps a card into its slot,
            // and the third leaves the roster and princess views for home.
            string output = run.Play("wait 5", "tap teamButton", "wait 2", "tap upgradeButton", "wait 2", "tap Button", "wait 6", "tap Dim", "wait 2",
                "tap TeamFighterSprite", "wait 1", "tap UseButton", "wait 1", "tap selector", "wait 3", "screen",
                "tap backBG", "wait 2", "tap PrincessButton", "wait 2", "tap backBG", "wait 2", "tap homeButton", "wait 2", "screen");
            Assert.Contains("SpellIcon [Portrait_Mage]", output);
            Assert.Contains("progressText \"3/4\"", output);
            Assert.Contains("softCurVal \"995\"", output);
            // Back from the roster and the princess, the navigation buttons take the player home.
            Assert.Contains("activeScreenLabel \"Home\"", output.Substring(output.LastIndexOf("activeScreenLabel")));
            lock (_server.Players.sync) {
                // Card 14 now sits where card 11 was, the other slots are unchanged, and card 11
                // went up to level 2.
                Assert.Equal(new[] { 14, 12, 13, 15 }, player.data.teams[player.data.teamId].equippedCardsDefIds);
                Assert.Equal(2, player.data.cards.Find(c => c.cardDefId == 11).level);
            }
        }

        // An upgrade the player can't pay for asks for gold instead, and the details popup keeps its exit.
        [Fact]
        public void AnUnaffordableUpgradeAsksForGoldAndTheDetailsStillClose() {
            var run = new GameRun(_server);
            var player = run.ExistingPlayer(p => {
                // With no gold, the upgrade cannot be paid for.
                p.data.softCurrency = 0;
                p.data.cards.Find(c => c.cardDefId == 11).progress = 5;
            });
            string output = run.Play("wait 5", "tap teamButton", "wait 2", "tap upgradeButton", "wait 2", "tap Button", "wait 1", "screen",
                "tap noButton", "wait 1", "tap exitButton", "wait 2", "screen");
            // Everything before the last screen dump, where the gold prompt and the details popup
            // were shown.
            string asked = output.Substring(0, output.LastIndexOf("activeScreenLabel"));
            Assert.Contains("titleLabel \"Not enough gold\"", asked);
            Assert.Contains("unitNameLabel \"Knight\"", asked);
            // The last dump, taken after noButton and exitButton, no longer shows the details
            // popup.
            Assert.DoesNotContain("unitNameLabel", output.Substring(output.LastIndexOf("activeScreenLabel")));
            lock (_server.Players.sync) {
                // The card kept level 1.
                Assert.Equal(1, player.data.cards.Find(c => c.cardDefId == 11).level);
            }
        }
    }
}
