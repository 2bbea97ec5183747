/*
 * Packs the repository's server/defs JSON files into an in-memory tar.gz and runs them through the
 * game's private ReadDataFromTarGzFile and LoadJSONDefs by reflection, so every test starts from
 * freshly loaded DefManager tables. Each test then checks one rule over those tables: lookups and
 * stat growth, card level progression, arena tiers, chest timing and gem costs, player settings,
 * and reward validation. The tests write shared statics such as DefManager,
 * PlayerManager.playerData and the private server clock. That is why the class sits in the "Game
 * statics" collection, where xUnit runs its tests one after another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using PRIDALIN.ArenaStars;
using Xunit;

namespace ArenaStars.Tests.Data {
    // The defs as the game gets them: server/defs packed as data.tar.gz, read by ArenaStars' own
    // ReadDataFromTarGzFile and LoadJSONDefs; then the rules the jobs rest on, computed from them.
    [Collection("Game statics")]
    public class DataTests {
        /// <summary>
        /// The ArenaStars type whose non-public static loaders are called through reflection.
        /// </summary>
        static readonly Type Main = typeof(PRIDALIN.ArenaStars.ArenaStars);

        /// <summary>
        /// Walks up from the test binaries' folder, parent by parent, and returns the first
        /// server/defs folder it finds, so the tests run from any build output depth. It throws
        /// once the file system root is passed without a match.
        /// </summary>
        static string DefsDir() {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent) {
                string defs = Path.Combine(dir.FullName, "server", "defs");
                if (Directory.Exists(defs)) return defs;
            }
            throw new DirectoryNotFoundException("server/defs");
        }

        static byte[] PackDefs() {
            string root = DefsDir();
            var bytes = new MemoryStream();
            // Disposing this tar stream also finishes the gzip stream beneath it, which writes its
            // trailer into the MemoryStream. The archive is only complete after the block, which
            // is why ToArray comes last.
            using (var tar = new TarOutputStream(new GZipOutputStream(bytes), System.Text.Encoding.UTF8)) {
                foreach (string path in Directory.GetFiles(root, "*.json", SearchOption.AllDirectories)) {
                    byte[] content = File.ReadAllBytes(path);
                    // Entry names are relative to server/defs and use forward slashes on every
                    // host; for example, a Windows path units\teamFighters.json becomes
                    // units/teamFighters.json.
                    var entry = TarEntry.CreateTarEntry(Path.GetRelativePath(root, path).Replace('\\', '/'));
                    entry.Size = content.Length;
                    tar.PutNextEntry(entry);
                    tar.Write(content, 0, content.Length);
                    tar.CloseEntry();
                }
            }
            return bytes.ToArray();
        }

        static void LoadDefs() {
            var read = Main.GetMethod("ReadDataFromTarGzFile", BindingFlags.NonPublic | BindingFlags.Static);
            var load = Main.GetMethod("LoadJSONDefs", BindingFlags.NonPublic | BindingFlags.Static);
            // ReadDataFromTarGzFile turns the archive bytes into a map from file key to text. The
            // assert below expects units/teamFighters.json to come back under the key
            // units/teamFighters.
            var files = (Dictionary<string, string>)read.Invoke(null, new object[] { PackDefs() });
            Assert.Contains("units/teamFighters", files.Keys);
            // Cleared before loading, so the later check of DefManager.initialized reflects this
            // load and not one left by an earlier test.
            DefManager.initialized = false;
            load.Invoke(null, new object[] { files });
        }

        [Fact]
        public void DefsLoadFromTheServersArchive() {
            LoadDefs();

            Assert.True(DefManager.initialized);
            // Card 1 is expected to be a hero card whose typeDefId points at a PrincessDef.
            CardDef princessCard = TinyDefinition.LookupDefinition<CardDef>(1);
            Assert.Equal(eCardType.Hero, princessCard.cardType);
            PrincessDef princess = TinyDefinition.LookupDefinition<PrincessDef>(princessCard.typeDefId);
            // Health grows linearly with level: level 3 equals level 1 plus two growth steps. For
            // example, a base of 100 with growth 10 gives 120.
            Assert.Equal(princess.GetAttribVal(Attrib.Health, 1) + 2 * princess.GetAttribGrowth(Attrib.Health), princess.GetAttribVal(Attrib.Health, 3));
            // The reverse lookup by card type and id must return the very same CardDef object.
            Assert.Same(princessCard, DefManager.cardDataFile.GetCardDefOfTypeAndTypeDefId(eCardType.Hero, princess.id));
            // An id with no chest definition yields null rather than throwing.
            Assert.Null(TinyDefinition.LookupDefinition<ChestDef>(999));
        }

        [Fact]
        public void CardUpgradeTakesTheRowOfItsLevelUntilTheMax() {
            LoadDefs();
            // Any common troop card will do, since only its id is used to build a CardInst.
            var common = TinyDefinition.GetDefs<CardDef>().Find(c => c.rarity == eRarityType.Common && c.cardType == eCardType.Troop);
            bool isMax;
            // This is the first common row; isMax is reused as the out slot across all the
            // lookups.
            UnitLevelRarityProgression row = DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(1, eRarityType.Common, out isMax);
            // An unowned card (level 0), as the arena ladder shows, reads the first row.
            Assert.Same(row, DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(0, eRarityType.Common, out isMax));

            // With progress one above the first row's amount, the card is not at max level and
            // MaxLevel reports 1 in its out value.
            var card = new CardInst(common.id) { progress = row.amount + 1 };
            int left;
            Assert.False(card.MaxLevel(out left));
            Assert.Equal(1, left);

            // At the rarity's top level MaxLevel turns true and the row lookup returns null with
            // isMax set. One level lower, NextLevelIsMax holds.
            card.level = DefManager.unitProgressionFile.MaxLevel(eRarityType.Common);
            Assert.True(card.MaxLevel(out left));
            Assert.Null(DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(card.level, eRarityType.Common, out isMax));
            Assert.True(isMax);
            card.level -= 1;
            Assert.True(card.NextLevelIsMax());
        }

        [Fact]
        public void ArenaPastTheLastIsTheLastOneBelowTheFirstNone() {
            LoadDefs();
            bool limitReached;
            ArenaDefinition first = DefManager.arenaDefs.GetArenaForTierNumber(1, out limitReached);
            Assert.False(limitReached);
            // Tier 99 lies past the table, so the last arena comes back with limitReached set, and
            // its tier is above the first one's.
            ArenaDefinition past = DefManager.arenaDefs.GetArenaForTierNumber(99, out limitReached);
            Assert.True(limitReached);
            Assert.True(past.tierNumber > first.tierNumber);
            // A negative tier matches no arena and yields null.
            Assert.Null(DefManager.arenaDefs.GetArenaForTierNumber(-1, out limitReached));
        }

        [Fact]
        public void ChestsUnlockOneAtATimeAndRushingCostsTheTimeLeft() {
            LoadDefs();
            ChestDef def = TinyDefinition.LookupDefinition<ChestDef>(3);
            // The server's clock as the last response set it.
            typeof(TinyApiServer).GetField("_lastServerTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 1700000000);
            int now = TinyApiServer.CurrentUnixTime;
            // This chest unlocks a quarter of its unlock time from now, so rushing it should cost
            // about a quarter of openNowGemCost.
            var unlocking = new ChestInst { id = 1, chestDefId = def.id, openedAfterUnixTime = now + def.unlockSeconds / 4 };
            var waiting = new ChestInst { id = 2, chestDefId = def.id };
            PlayerManager.playerData = new PlayerClientData { chests = new[] { unlocking, waiting } };

            Assert.Equal(ChestState.Unlocking, unlocking.CurrentState);
            Assert.True(PlayerManager.ChestsUnlocking());
            // While the other chest unlocks, this one counts as locked, yet its rush cost and
            // unlock timespan are still the def's full values.
            Assert.True(waiting.IsLocked);
            Assert.Equal(def.openNowGemCost, waiting.OpenImmediatelyGemCost);
            Assert.Equal(def.unlockSeconds, (int)waiting.CurrentUnlockTimespan.TotalSeconds);
            // The range allows one gem of rounding up; for example, an openNowGemCost of 40 gives
            // 10 or 11.
            Assert.InRange(unlocking.SpeedUpUnlockingGemCost, def.openNowGemCost / 4, def.openNowGemCost / 4 + 1);

            // Once the unlock time has passed, the chest is unlocked, rushing it is free, and the
            // other chest can now be started.
            unlocking.openedAfterUnixTime = now - 1;
            Assert.Equal(ChestState.Unlocked, unlocking.CurrentState);
            Assert.Equal(0, unlocking.SpeedUpUnlockingGemCost);
            Assert.Equal(ChestState.CanStart, waiting.CurrentState);
        }

        [Fact]
        public void SettingsAnswerThePlayersStepElseTheDefault() {
            LoadDefs();
            // The ButtonSize def lists realValues and a defaultIndex. With no saved setting,
            // ButtonScale returns the default entry.
            SettingsDef size = DefManager.globalGameDefs.GetSettingsDef((int)eSettingType.ButtonSize);
            PlayerManager.playerData = new PlayerClientData { settingInsts = new SettingsInst[0] };
            Assert.Equal(size.realValues[size.defaultIndex], PlayerManager.ButtonScale());

            // A saved selectedIndex of 2 makes ButtonScale read realValues[2] instead.
            PlayerManager.playerData.settingInsts = new[] { new SettingsInst { settingId = size.id, selectedIndex = 2 } };
            Assert.Equal(size.realValues[2], PlayerManager.ButtonScale());
        }

        [Fact]
        public void AGameplaySettingNewToThePlayerIsReadBackOnceTheServerAnswers() {
            PlayerManager.playerData = new PlayerClientData { settingInsts = new SettingsInst[0] };
            // The wrapper indexes settingInsts by settingId and merges updates with
            // SettingsInst.OverwriteInst. UpdateSettingInst goes through it, so it is rebuilt over
            // the fresh player data.
            PlayerManager.settings = new InstWrapper<int, SettingsInst>(PlayerManager.playerData.settingInsts, s => s.settingId, SettingsInst.OverwriteInst);
            // SpawnLeft is not yet among the player's settings, so the index 1 added here must be
            // what PreferLeftSide then reads as true.
            PlayerManager.UpdateSettingInst(new SettingsInst { settingId = (int)eSettingType.SpawnLeft, selectedIndex = 1 });
            Assert.True(PlayerManager.PreferLeftSide());
        }

        [Fact]
        public void RewardValidationNamesUnknownChestsAndRarities() {
            LoadDefs();
            var messages = new List<TinyDataMessage>();
            // The unknown chest id 999 and the Null rarity each yield one message. The
            // soft-currency reward has no def to check and yields none, hence the count of two.
            RewardInst.ValidateRewardInsts("quest", new[] {
                new RewardInst { rewardType = eRewardType.Chest, defId = 999, amount = 1 },
                new RewardInst { rewardType = eRewardType.RandomCardOfRarity, defId = (int)eRarityType.Null, amount = 1 },
                new RewardInst { rewardType = eRewardType.SoftCurrency, amount = 5 },
            }, messages);
            Assert.Equal(2, messages.Count);

            foreach (QuestDef quest in TinyDefinition.GetDefs<QuestDef>()) {
                var found = new List<TinyDataMessage>();
                // Every quest's rewards in the repository defs must pass without a message; each
                // call is labelled with its quest id.
                RewardInst.ValidateRewardInsts("quest " + quest.id, Array.ConvertAll(quest.rewards, r => r.reward), found);
                Assert.Empty(found);
            }
        }
    }
}
