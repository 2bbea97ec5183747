/*
 * Drives StandInServer's WebApi in process, without HTTP: each test creates a player, sends JSON
 * bodies through Handle, and checks gem and gold balances against the chest and shop defs. Send
 * adds the version and the player's credentials to every body. Gems logs in again to refresh the
 * cached player data, so later reads see the server's current state. The billing approver is a
 * static delegate that a test may swap only for its own duration.
 */
extern alias server;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Xunit;
using Defs = server::StandInServer.Defs;
using Players = server::StandInServer.Players;
using WebApi = server::StandInServer.WebApi;

namespace ArenaStars.Tests.Server {
    // The stand-in game server's rules that the store and chest jobs rest on, over the repository's defs.
    public class StandInServerTests {
        /// <summary>
        /// FindDefsFolder locates the repository defs from the test output folder. Defs is built
        /// from it again wherever a test needs def values.
        /// </summary>
        readonly string _defsFolder = Defs.FindDefsFolder(System.AppContext.BaseDirectory);
        readonly Players _players;
        readonly WebApi _api;
        readonly JsonObject _auth;
        JsonObject _player;

        public StandInServerTests() {
            _players = new Players(new Defs(_defsFolder));
            _api = new WebApi(_players, 5080, 5081);
            // The create request goes out before _auth is set, so it carries no credentials. The
            // returned playerId and authToken are then copied into every later request.
            JsonObject created = Send("android/createPlayer", new JsonObject { ["guid"] = "device-1", ["name"] = "Ann" });
            _player = created["playerData"].AsObject();
            _auth = new JsonObject { ["playerId"] = _player["id"].GetValue<long>(), ["authToken"] = _player["authToken"].GetValue<string>() };
        }

        JsonObject Send(string endpoint, JsonObject body) {
            body["version"] = WebApi.SERVER_VERSION;
            if (_auth != null) {
                // Each value is cloned because a JsonNode can belong to only one parent object.
                foreach (var pair in _auth) body[pair.Key] = pair.Value.DeepClone();
            }
            // Handle returns a status, a value unused here, and the body bytes. Refusals still
            // answer 200 with success false, so the status check only catches failed calls.
            var (status, _, bytes) = _api.Handle("/v" + WebApi.SERVER_VERSION + "/" + endpoint, body.ToJsonString());
            Assert.Equal(200, status);
            return JsonNode.Parse(Encoding.UTF8.GetString(bytes)).AsObject();
        }

        long Gems() {
            // Logging in with the same device guid returns the whole player data, which replaces
            // _player.
            _player = Send("android/login", new JsonObject { ["guid"] = "device-1" })["playerData"].AsObject();
            return _player["hardCurrency"].GetValue<long>();
        }

        [Fact]
        public void OpeningALockedChestSpendsItsGemsAndGrantsItsRewards() {
            JsonObject chest = _player["chests"][0].AsObject();
            long chestId = chest["id"].GetValue<long>();
            int tier = chest["tier"].GetValue<int>();
            // This chest's def from chests/chests supplies its gem cost and gold rewards.
            JsonObject def = new Defs(_defsFolder).Find("chests", "chests", chest["chestDefId"].GetValue<int>());
            long gems = Gems(), gold = _player["softCurrency"].GetValue<long>();

            // Locked and not bought: refused, nothing spent.
            Assert.False(Send("player/openChest", new JsonObject { ["chestId"] = chestId })["success"].GetValue<bool>());
            Assert.Equal(gems, Gems());

            JsonObject opened = Send("player/openChest", new JsonObject { ["chestId"] = chestId, ["purchasedOpen"] = true });
            Assert.True(opened["success"].GetValue<bool>());
            long cost = def["openNowGemCost"].GetValue<long>();
            Assert.Equal(gems - cost, opened["hardCurrencyBalance"].GetValue<long>());
            Assert.DoesNotContain(opened["chests"].AsArray(), c => c["id"].GetValue<long>() == chestId);

            JsonObject rewards = opened["rewardData"].AsObject();
            JsonObject goldRewards = def["goldRewards"].AsObject();
            // Gold is drawn from min to max plus perTier per tier; for example, min 50, max 100
            // and perTier 10 at tier 2 give 70 to 120.
            long perTier = goldRewards["perTier"].GetValue<long>() * tier;
            long goldWon = rewards["serverSoftCurrencyBalance"].GetValue<long>() - gold;
            Assert.InRange(goldWon, goldRewards["min"].GetValue<long>() + perTier, goldRewards["max"].GetValue<long>() + perTier);
            // Gems also refreshes _player, so the gold and cards checked next are read back from
            // the server.
            Assert.Equal(gems - cost, Gems());
            Assert.Equal(gold + goldWon, _player["softCurrency"].GetValue<long>());
            // Every card the chest gave is on the account as the answer says.
            foreach (JsonNode card in rewards["updatedCards"].AsArray()) {
                JsonNode owned = _player["cards"].AsArray().Single(c => c["cardDefId"].GetValue<int>() == card["cardDefId"].GetValue<int>());
                Assert.Equal(card["progress"].GetValue<int>(), owned["progress"].GetValue<int>());
            }
            // The chest must have given at least one card.
            Assert.NotEmpty(rewards["updatedCards"].AsArray());

            // One gem short of the other chest: refused, nothing spent.
            JsonObject other = _player["chests"][0].AsObject();
            long otherCost = new Defs(_defsFolder).Find("chests", "chests", other["chestDefId"].GetValue<int>())["openNowGemCost"].GetValue<long>();
            // Sets the balance directly on the server's player record, which ById finds by the id
            // cast to uint.
            _players.ById((uint)_player["id"].GetValue<long>()).data.hardCurrency = otherCost - 1;
            Assert.False(Send("player/openChest", new JsonObject { ["chestId"] = other["id"].GetValue<long>(), ["purchasedOpen"] = true })["success"].GetValue<bool>());
            Assert.Equal(otherCost - 1, Gems());
        }

        [Fact]
        public void RealMoneyPurchasesAreRefusedUnlessATestApprovesThem() {
            string receipt = "{\"productId\":\"star_shards_small\"}";
            long gems = Gems();
            // With billingApproves as the test found it, the purchase is refused and no gems are
            // added.
            JsonObject refused = Send("android/verifyPurchase", new JsonObject { ["pId"] = _player["id"].GetValue<long>(), ["json"] = receipt, ["signature"] = "sig" });
            Assert.False(refused["success"].GetValue<bool>());
            Assert.Equal(gems, Gems());

            // The approver is a static shared by every test, so it is restored in finally.
            var before = WebApi.billingApproves;
            try {
                WebApi.billingApproves = (json, signature) => true;
                JsonObject paid = Send("android/verifyPurchase", new JsonObject { ["pId"] = _player["id"].GetValue<long>(), ["json"] = receipt, ["signature"] = "sig" });
                Assert.True(paid["success"].GetValue<bool>());
                // The gems granted are the product's amount from shop/starShardItems.
                long amount = new Defs(_defsFolder).List("shop", "starShardItems").Single(i => i["identifier"].GetValue<string>() == "star_shards_small")["amount"].GetValue<long>();
                Assert.Equal(gems + amount, Gems());
            } finally {
                WebApi.billingApproves = before;
            }
        }
    }
}
