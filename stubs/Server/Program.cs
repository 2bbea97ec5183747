// Part of the stand-in game server: the program that starts its web side and its match side on 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace StandInServer
{
	/// <summary>The web side over HttpListener, bound to 127.0.0.1 only.</summary>
	public class WebServer : IDisposable
	{
		public readonly Players players;
		public readonly WebApi api;
		readonly HttpListener _listener = new HttpListener();

		public WebServer(int webPort, int matchPort, string defsFolder)
		{
			players = new Players(new Defs(defsFolder));
			api = new WebApi(players, webPort, matchPort);
			_listener.Prefixes.Add("http://127.0.0.1:" + webPort + "/");
			_listener.Start();
			Task.Run(Loop);
		}

		async Task Loop()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = await _listener.GetContextAsync(); }
				catch (Exception) { return; }
				_ = Task.Run(() => Serve(ctx));
			}
		}

		void Serve(HttpListenerContext ctx)
		{
			try
			{
				string body;
				using (var reader = new StreamReader(ctx.Request.InputStream))
					body = reader.ReadToEnd();
				var (status, type, bytes) = api.Handle(ctx.Request.Url.AbsolutePath, body);
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = type;
				ctx.Response.ContentLength64 = bytes.Length;
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("[web] " + e);
				ctx.Response.StatusCode = 500;
			}
			finally
			{
				ctx.Response.Close();
			}
		}

		public void Dispose()
		{
			_listener.Close();
		}
	}

	public static class Program
	{
		/// <summary>
		/// Ports from --web-port/--match-port or ARENA_WEB_PORT/ARENA_MATCH_PORT (5080, 5081);
		/// defs from --defs or the repository's server/defs.
		/// </summary>
		public static int Main(string[] args)
		{
			int webPort = Setting(args, "--web-port", "ARENA_WEB_PORT", 5080);
			int matchPort = Setting(args, "--match-port", "ARENA_MATCH_PORT", 5081);
			int defsAt = Array.IndexOf(args, "--defs");
			string defs = defsAt >= 0 && defsAt + 1 < args.Length ? args[defsAt + 1]
				: Defs.FindDefsFolder(AppContext.BaseDirectory) ?? Defs.FindDefsFolder(Directory.GetCurrentDirectory());

			using (var web = new WebServer(webPort, matchPort, defs))
			{
				Console.WriteLine("stand-in server: web http://127.0.0.1:" + webPort + ", match 127.0.0.1:" + matchPort + ", defs " + defs);
				Match.MatchServer match = Match.MatchServer.Start(matchPort);
				// The line "stop match" on the console stops the match side alone, as if its server went down.
				Task.Run(() =>
				{
					string line;
					while ((line = Console.ReadLine()) != null)
					{
						if (line.Trim() == "stop match")
							match.Stop();
					}
				});
				var quit = new ManualResetEventSlim();
				Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
				AppDomain.CurrentDomain.ProcessExit += (s, e) => quit.Set();
				quit.Wait();
			}
			return 0;
		}

		static int Setting(string[] args, string flag, string env, int def)
		{
			int at = Array.IndexOf(args, flag);
			string value = at >= 0 && at + 1 < args.Length ? args[at + 1] : Environment.GetEnvironmentVariable(env);
			int port;
			return int.TryParse(value, out port) ? port : def;
		}
	}
}
