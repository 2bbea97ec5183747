extern alias server;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;
using MatchServer = server::StandInServer.Match.MatchServer;
using Player = server::StandInServer.Player;
using Players = server::StandInServer.Players;
using WebServer = server::StandInServer.WebServer;
using Defs = server::StandInServer.Defs;

namespace ArenaStars.Tests.Jobs {
    /// <summary>The stand-in game server on free ports of 127.0.0.1, for every job test of the run.</summary>
    public sealed class StandInServerFixture : IDisposable {
        public readonly int webPort, matchPort;
        readonly WebServer _web;

        public StandInServerFixture() {
            webPort = FreePort(ProtocolType.Tcp);
            matchPort = FreePort(ProtocolType.Udp);
            _web = new WebServer(webPort, matchPort, Defs.FindDefsFolder(AppContext.BaseDirectory));
            MatchServer.Start(matchPort);
        }

        /// <summary>The server's accounts; the match side reports results to the last one made.</summary>
        public Players Players {
            get { Players.current = _web.players; return _web.players; }
        }

        static int FreePort(ProtocolType protocol) {
            using var socket = new Socket(AddressFamily.InterNetwork, protocol == ProtocolType.Tcp ? SocketType.Stream : SocketType.Dgram, protocol);
            socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            return ((IPEndPoint)socket.LocalEndPoint).Port;
        }

        public void Dispose() => _web.Dispose();
    }

    [CollectionDefinition("jobs", DisableParallelization = true)]
    public class JobsCollection : ICollectionFixture<StandInServerFixture> { }

    /// <summary>
    /// One run of the game as a player starts it: the start program in its own process, on a
    /// phone of its own (a fresh persistent data folder), pointed at the stand-in server, driven by
    /// the device's lines.
    /// </summary>
    public sealed class GameRun {
        readonly StandInServerFixture _server;
        public readonly string persistentPath = Path.Combine(Path.GetTempPath(), "ArenaStarsJobs", Guid.NewGuid().ToString("N"));
        /// <summary>The phone's Google account (UNITY_GOOGLE_ACCOUNT); none: signed out.</summary>
        public string googleAccount;

        public GameRun(StandInServerFixture server) {
            _server = server;
            Directory.CreateDirectory(persistentPath);
        }

        /// <summary>
        /// An account made on the server that this phone's save file names, as after the tutorial;
        /// <paramref name="change"/> edits it before the game logs in.
        /// </summary>
        public Player ExistingPlayer(Action<Player> change = null) {
            Players players = _server.Players;
            string guid = Guid.NewGuid().ToString();
            Player player;
            lock (players.sync) {
                player = players.Create(guid, null, "Tester", null);
                change?.Invoke(player);
            }
            TinyUtils.SaveDataFile(Path.Combine(persistentPath, "platform.dat"), new TinyPlatformSaveData { guid = guid, linked = false });
            return player;
        }

        /// <summary>Runs the game through the device's lines; answers all it printed.</summary>
        public string Play(params string[] lines) {
            _ = _server.Players;
            string root = RepositoryRoot();
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Start.dll")) {
                WorkingDirectory = root,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            start.Environment["UNITY_WWW_REDIRECT"] = "https://as.arena-game.example=http://127.0.0.1:" + _server.webPort;
            start.Environment["UNITY_PERSISTENT_DATA_PATH"] = persistentPath;
            start.Environment["UNITY_GOOGLE_ACCOUNT"] = googleAccount ?? "";
            using Process game = Process.Start(start);
            Task<string> output = game.StandardOutput.ReadToEndAsync();
            Task<string> errors = game.StandardError.ReadToEndAsync();
            foreach (string line in lines) {
                game.StandardInput.WriteLine(line);
            }
            game.StandardInput.WriteLine("quit");
            game.StandardInput.Close();
            if (!game.WaitForExit(180000)) {
                game.Kill(true);
            }
            return output.Result + errors.Result;
        }

        static string RepositoryRoot() {
            for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent) {
                if (File.Exists(Path.Combine(d.FullName, "ArenaStars.slnx"))) {
                    return d.FullName;
                }
            }
            return Directory.GetCurrentDirectory();
        }
    }
}
