using System.Linq;
using Xunit;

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
                "tap cmpIAPCurrency(Clone)/BG", "wait 3");
            Assert.Contains("activeScreenLabel \"Store\"", output);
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
    }
}
