extern alias server;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Google.FlatBuffers;
using PRIDALIN.ArenaStars;
using PRIDALIN.ArenaStars.fb;
using UnityEngine;
using Xunit;
using Defs = server::StandInServer.Defs;
using Players = server::StandInServer.Players;
using Room = server::StandInServer.Match.Room;
using WebApi = server::StandInServer.WebApi;
using ServerFb = server::PRIDALIN.ArenaStars.fb;

namespace ArenaStars.Tests.Server {
    // The stand-in match room's rules that the match job rests on, tick by tick, its frames read
    // as the game reads them. In the jobs' collection: a room plays on the server's current accounts.
    [Collection("jobs")]
    public class MatchRoomTests {
        readonly ENetPeer _peer = (ENetPeer)typeof(ENetPeer).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, new[] { typeof(IntPtr) }).Invoke(new object[] { (IntPtr)1 });

        /// <summary>A room for a new account on the repository's defs, battle.json changed by battle; the player is in and ready.</summary>
        Room NewRoom(Action<JsonObject> battle, params int[] equipped) {
            string source = Defs.FindDefsFolder(AppContext.BaseDirectory);
            string root = Path.Combine(Path.GetTempPath(), "ArenaStarsDefs", Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories)) {
                string to = Path.Combine(root, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to);
            }
            JsonObject def = JsonNode.Parse(File.ReadAllText(Path.Combine(root, "battle.json"))).AsObject();
            battle(def);
            File.WriteAllText(Path.Combine(root, "battle.json"), def.ToJsonString());

            var players = new Players(new Defs(root));
            Directory.Delete(root, true);
            // The web side takes the results the room reports.
            _ = new WebApi(players, 0, 0);
            uint playerId = players.Create(Guid.NewGuid().ToString(), null, "Tester", null).data.id;
            var deck = new Room.Deck { hero = new Room.Card { cardDefId = 1 }, engine = new Room.Card { cardDefId = 3 }, equipped = equipped.Select(id => new Room.Card { cardDefId = id }).ToList() };
            var room = new Room(1, 2, 3, ServerFb.eGameMode.Regular, playerId, deck);
            room.Join(_peer);
            room.Ready(_peer);
            return room;
        }

        /// <summary>The room's frames, read as the game reads them, until the match is over (or ticks run out).</summary>
        static List<MatchUpdate> Play(Room room, int ticks, Action<MatchUpdate> each = null) {
            var frames = new List<MatchUpdate>();
            for (int i = 0; i < ticks && (frames.Count == 0 || frames[^1].gameState < eGameState.PostMatch); i++) {
                var reader = new BinaryReader(new MemoryStream(room.Tick(0.1f)));
                reader.ReadByte();
                var update = new MatchUpdate { packetId = reader.ReadUInt16(), gameState = (eGameState)reader.ReadByte(), stateTime = reader.ReadSingle() };
                update.Serialize(reader);
                frames.Add(update);
                each?.Invoke(update);
            }
            return frames;
        }

        // Level at time: an overtime of battle.json's length, ended by the next KO (won by the
        // team that made it) or, with none, a draw at its end; the field's props are gone with the match.
        [Fact]
        public void ALevelMatchGoesToOvertimeWhichTheNextKOWinsOrEndsInADraw() {
            List<MatchUpdate> drawn = Play(NewRoom(b => { b["matchLength"] = 1; b["overtimeLength"] = 2; }), 2000);
            Assert.Equal(new[] { eGameState.PreMatch, eGameState.Match, eGameState.Overtime, eGameState.PostMatch }, drawn.Select(f => f.gameState).Distinct());
            Assert.InRange(drawn.Last(f => f.gameState == eGameState.Overtime).stateTime, 2f, 2.15f);
            MatchUpdate.MatchEndData draw = drawn[^1].matchEndData;
            Assert.Equal(-1, draw.winningTeam);
            Assert.False(draw.finalKO);
            Assert.Empty(drawn[^1].props);

            List<MatchUpdate> won = Play(NewRoom(b => { b["matchLength"] = 1; b["overtimeLength"] = 600; }), 8000);
            Assert.Equal(new[] { eGameState.PreMatch, eGameState.Match, eGameState.Overtime, eGameState.PostMatch }, won.Select(f => f.gameState).Distinct());
            Assert.True(won.Last(f => f.gameState == eGameState.Overtime).stateTime < 600f, "no KO ended the overtime");
            MatchUpdate.MatchEndData ko = won[^1].matchEndData;
            Assert.True(ko.finalKO);
            var lives = won[^1].playerInfos.ToDictionary(p => p.teamId, p => p.heroLives);
            Assert.Equal(lives[ko.winningTeam] - 1, lives[1 - ko.winningTeam]);
            Assert.Equal((ko.winningTeam == 0 ? ko.Team0Data : ko.Team1Data).HeroKOs, (ko.winningTeam == 0 ? ko.Team1Data : ko.Team0Data).HeroKOs + 1);
        }

        // An archer (its def names projectile 1) shoots: the projectile is made once, flies to its
        // target and is gone where it hits, and only then is the target hurt. The props of
        // props.json stand on the field from the start while the match is on (three KOs may end it
        // within the ticks played, and the props are gone with it).
        [Fact]
        public void ARangedFightersProjectileFliesToItsTargetAndIsGoneOnTheHit() {
            Room room = NewRoom(b => { }, 12);
            var b = new FlatBufferBuilder(64);
            ServerFb.GameInput.StartGameInput(b);
            ServerFb.GameInput.AddInputType(b, ServerFb.eGameInputType.UseCard);
            ServerFb.GameInput.AddTeamFighterIndex(b, 0);
            b.Finish(ServerFb.GameInput.EndGameInput(b).Value);

            MatchUpdate.Projectile shot = null;
            bool played = false;
            uint archer = 0;
            var flight = new List<MatchUpdate>();
            Play(room, 600, frame => {
                if (frame.gameState == eGameState.Match && !played) {
                    played = true;
                    Assert.Equal(0, room.Input(_peer, ServerFb.GameInput.GetRootAsGameInput(b.DataBuffer)));
                }
                if (frame.gameState < eGameState.PostMatch) {
                    Assert.Equal(new[] { 1 }, frame.props.Select(p => p.defId));
                }
                archer = frame.units.FirstOrDefault(u => u.teamId == 0 && u.unitDefID == 2)?.unitId ?? archer;
                shot ??= frame.projectiles.FirstOrDefault(p => p.teamId == 0);
                if (shot != null && (flight.Count == 0 || !flight[^1].projectileDeathPositions.ContainsKey(shot.id))) {
                    flight.Add(frame);
                }
            });

            Assert.NotNull(shot);
            Assert.Equal(1, shot.defId);
            MatchUpdate hit = flight[^1];
            Assert.True(hit.projectileDeathPositions.ContainsKey(shot.id), "the projectile never hit");
            Assert.True(flight.Count > 2, "the projectile did not fly");
            var path = flight.Take(flight.Count - 1).Select(f => f.projectiles.Single(p => p.id == shot.id)).ToList();
            Assert.Equal(new[] { true }.Concat(Enumerable.Repeat(false, path.Count - 1)), path.Select(p => p.createFrame));
            Assert.DoesNotContain(hit.projectiles, p => p.id == shot.id);
            Vector3 at = hit.projectileDeathPositions[shot.id];
            Assert.True(path.Zip(path.Skip(1), (p, q) => Vector3.Distance(q.position, at) < Vector3.Distance(p.position, at)).All(closer => closer));
            Assert.All(flight.Take(flight.Count - 1), f => Assert.DoesNotContain(f.units, u => u.teamId == 1 && u.attackerId == archer && u.damageTaken > 0));
            Assert.Contains(hit.units, u => u.teamId == 1 && u.attackerId == archer && u.damageTaken > 0 && Vector3.Distance(u.position, at) < 0.01f);
        }
    }
}
