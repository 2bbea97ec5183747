extern alias server;
using System.Linq;
using Xunit;
using E = server::StandInServer.E;

namespace ArenaStars.Tests.Jobs {
    [Collection("jobs")]
    public class StoreJobTests {
        readonly StandInServerFixture _server;
        public StoreJobTests(StandInServerFixture server) { _server = server; }

        [Fact]
        public void APlayerPastTrainingBuysADailyCardWithGold() {
            var run = new GameRun(_server);
            var player = run.ExistingPlayer(p => {
                p.data.tier = 1;
                p.data.softCurrency = 5000;
                // Past the free gold pile, the first daily deal is a card for gold.
                p.data.dailyStoreData.items = p.data.dailyStoreData.items.Skip(1).ToArray();
            });
            var item = player.data.dailyStoreData.items[0];
            long gems = player.data.hardCurrency;
            string output = run.Play("wait 5", "tap storeButton", "wait 2", "tap BGWhite", "wait 3", "screen",
                "tap cmpIAPCurrency(Clone)/BG", "wait 3", "tap backBG", "wait 3", "tap storeButton", "wait 3", "tap Tab3", "wait 3", "screen");
            // Entered a second time, the store comes up with no exception, and a tab tapped stays selected.
            Assert.DoesNotContain("Exception", output);
            string shown = output.Substring(output.LastIndexOf("activeScreenLabel"));
            Assert.Contains("activeScreenLabel \"Store\"", shown);
            Assert.Contains("Tab3Selected", shown);
            Assert.Contains("softCurVal \"" + (5000 - item.cost).ToString("N0", System.Globalization.CultureInfo.InvariantCulture) + "\"", output);
            Assert.Contains("PurchasedCheck", output);
            // Gems for real money: the billing stand-in answers unpaid, and nothing is granted.
            Assert.Contains("PaymentDeclined", output);
            lock (_server.Players.sync) {
                Assert.Equal(5000 - item.cost, player.data.softCurrency);
                Assert.Equal(gems, player.data.hardCurrency);
                Assert.Equal(0, item.stockRemaining);
                Assert.Equal(item.reward.amount, player.data.cards.First(c => c.cardDefId == item.reward.defId).progress);
            }
        }
    

        // Past training the player holds the defs' starter offer: it greets them at login, sits in
        // the store's featured section, and its package is declined by billing with nothing granted.
        [Fact]
        public void TheStarterOfferIsShownAndItsPurchaseIsDeclined() {
            var run = new GameRun(_server);
            var player = run.ExistingPlayer(p => {
                p.data.tier = p.data.highestTier = 1;
                _server.Players.GiveOffers(p.data);
            });
            string output = run.Play("wait 5", "screen", "tap closeButton", "wait 2", "tap storeButton", "wait 2", "screen",
                "tap BgImage", "wait 2", "tap package_1", "wait 3", "screen");
            Assert.Contains("titleLabel \"Starter Offer\"", output.Substring(0, output.IndexOf("activeScreenLabel \"Store\"")));
            Assert.Contains("package_1 \"$0.99 Save 50%\"", output);
            Assert.Contains("QuantityLeftValue \"1\"", output);
            Assert.Contains("PaymentDeclined", output);
            Assert.DoesNotContain("Exception", output);
            lock (_server.Players.sync) {
                Assert.Equal(1000, player.data.softCurrency);
                Assert.Equal(100, player.data.hardCurrency);
                Assert.Equal(1, Assert.Single(player.data.offerData).purchasesLeft);
                Assert.Equal(1, Assert.Single(player.data.packageData).purchasesLeft);
            }
        }

        // The chest opening screen hands back to the store, whose sections stay up while it slides in.
        [Fact]
        public void AChestBoughtWithGemsOpensAndTheStoreComesBack() {
            var run = new GameRun(_server);
            var player = run.ExistingPlayer(p => { p.data.tier = 1; p.data.hardCurrency = 1000; });
            string output = run.Play("wait 5", "tap storeButton", "wait 2", "tap cmpIAPChest(Clone)/BG", "wait 2", "tap BuyButton", "wait 8",
                // A tap speeds up one reward of the golden chest's reveal (up to six), and once all are shown it closes the screen.
                "tap OffscreenAutomatedTestButton", "wait 2", "tap OffscreenAutomatedTestButton", "wait 2", "tap OffscreenAutomatedTestButton", "wait 2",
                "tap OffscreenAutomatedTestButton", "wait 2", "tap OffscreenAutomatedTestButton", "wait 2", "tap OffscreenAutomatedTestButton", "wait 3", "screen");
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("activeScreenLabel \"Store\"", output);
            lock (_server.Players.sync) {
                // 160 gems paid; a golden chest may hold a few.
                Assert.InRange(player.data.hardCurrency, 840, 845);
                Assert.Contains($"hardCurVal \"{player.data.hardCurrency}\"", output);
                Assert.Equal(1, player.data.stats.First(s => s.stat == E.StatChestsOpened).value);
            }
        }

        // Two rewarded videos watched to their end: the day's first two rewards, and the ad chest they fill, opened.
        [Fact]
        public void RewardAdsWatchedGrantTheirRewardsAndFillTheAdChest() {
            var run = new GameRun(_server);
            var player = run.ExistingPlayer(p => { p.data.tier = 1; p.data.currentAdData.RACAdWatches = p.data.currentAdData.RACAdGoal - 2; });
            string output = run.Play("wait 5", "tap storeButton", "wait 2", "tap WatchButton", "wait 3", "tap WatchButton", "wait 4", "screen",
                "tap CollectChestButton", "wait 8", "tap OffscreenAutomatedTestButton", "wait 5", "screen");
            // Back from the ad chest's opening, the store is up again.
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("activeScreenLabel \"Store\"", output.Substring(output.LastIndexOf("activeScreenLabel")));
            Assert.Contains("softCurVal \"1,030\"", output);
            Assert.Contains("hardCurVal \"102\"", output);
            Assert.Contains("ProgressLabel \"3/3\"", output);
            lock (_server.Players.sync) {
                Assert.Equal(2, player.data.currentAdData.rewardIndex);
                Assert.Equal(1, player.data.currentAdData.RACIndex);
                Assert.Equal(1, player.data.stats.First(s => s.stat == E.StatChestsOpened).value);
            }
        }
    }
}
