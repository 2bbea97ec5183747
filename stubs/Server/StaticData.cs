// Part of the stand-in game server: the game's defs read from server/defs, and data.tar.gz packed from them.
using System;
using System.Collections.Generic;
using System.Formats.Tar;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json.Nodes;

namespace StandInServer
{
	/// <summary>
	/// The def files by their path relative to server/defs without ".json" (the game's file keys),
	/// read as JSON; rules look defs up by file, array and id.
	/// </summary>
	public class Defs
	{
		public readonly string root;
		readonly Dictionary<string, JsonNode> _files = new Dictionary<string, JsonNode>();

		public Defs(string root)
		{
			this.root = root;
			if (root != null && Directory.Exists(root))
			{
				foreach (string path in Directory.GetFiles(root, "*.json", SearchOption.AllDirectories).OrderBy(p => p, StringComparer.Ordinal))
				{
					string name = Rel(path).Replace(".json", string.Empty);
					try { _files[name] = JsonNode.Parse(System.IO.File.ReadAllText(path)); }
					catch (Exception e) { Console.Error.WriteLine("[defs] " + name + ": " + e.Message); }
				}
			}
		}

		/// <summary>The archive the game downloads, packed as the defs stand now (see Battle).</summary>
		public byte[] dataTarGz
		{
			get { return Pack(); }
		}

		/// <summary>
		/// battle.json as the match side plays it: with ARENA_MATCH_SECONDS set, a match of that
		/// many seconds and an overtime shortened in the same proportion.
		/// </summary>
		public JsonNode Battle()
		{
			JsonNode battle = File("battle")?.DeepClone();
			double seconds;
			if (battle is JsonObject && double.TryParse(Environment.GetEnvironmentVariable("ARENA_MATCH_SECONDS"), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds > 0)
			{
				battle["overtimeLength"] = Num(battle, "overtimeLength", 60) * seconds / Num(battle, "matchLength", 180);
				battle["matchLength"] = seconds;
			}
			return battle;
		}

		string Rel(string path)
		{
			return Path.GetRelativePath(root, path).Replace('\\', '/');
		}

		/// <summary>
		/// A gzipped tar of every file under the defs folder, entry names relative to it
		/// (e.g. units/minion.json), as the game's ReadDataFromTarGzFile reads it; battle.json
		/// as Battle() answers it.
		/// </summary>
		byte[] Pack()
		{
			using (var mem = new MemoryStream())
			{
				using (var gz = new GZipStream(mem, CompressionLevel.Optimal, true))
				using (var tar = new TarWriter(gz, TarEntryFormat.Ustar, false))
				{
					if (root != null && Directory.Exists(root))
					{
						foreach (string path in Directory.GetFiles(root, "*", SearchOption.AllDirectories).OrderBy(p => p, StringComparer.Ordinal))
						{
							JsonNode battle = Rel(path) == "battle.json" ? Battle() : null;
							if (battle != null)
								tar.WriteEntry(new UstarTarEntry(TarEntryType.RegularFile, "battle.json") { DataStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(battle.ToJsonString())) });
							else
								tar.WriteEntry(path, Rel(path));
						}
					}
				}
				return mem.ToArray();
			}
		}

		/// <summary>The def file of this key (its path under server/defs without ".json"), or null.</summary>
		public JsonNode File(string key)
		{
			JsonNode node;
			return _files.TryGetValue(key, out node) ? node : null;
		}

		/// <summary>The objects of the array at path (keys joined by '.') in the def file, or none.</summary>
		public List<JsonObject> List(string file, string path)
		{
			JsonNode node = File(file);
			foreach (string key in path.Split('.'))
				node = Get(node, key);
			return (node as JsonArray)?.OfType<JsonObject>().ToList() ?? new List<JsonObject>();
		}

		public JsonObject Find(string file, string path, long id)
		{
			return List(file, path).FirstOrDefault(d => Int(d, "id", 0) == id);
		}

		/// <summary>A number (or bool) field of a def, or def when it is missing (as a C# field default).</summary>
		public static long Int(JsonNode node, string key, long def)
		{
			return AsLong(Get(node, key), def);
		}

		public static long AsLong(JsonNode node, long def)
		{
			if (node is JsonValue val)
			{
				if (val.TryGetValue(out long l)) return l;
				if (val.TryGetValue(out double d)) return (long)d;
				if (val.TryGetValue(out bool b)) return b ? 1 : 0;
			}
			return def;
		}

		public static double Num(JsonNode node, string key, double def)
		{
			return Get(node, key) is JsonValue val && val.TryGetValue(out double d) ? d : def;
		}

		public static bool Bool(JsonNode node, string key, bool def)
		{
			return Int(node, key, def ? 1 : 0) != 0;
		}

		public static JsonNode Get(JsonNode node, string key)
		{
			JsonNode v;
			return node is JsonObject obj && obj.TryGetPropertyValue(key, out v) ? v : null;
		}

		/// <summary>
		/// Finds the repository's server/defs folder by walking up from dir to the folder holding
		/// ArenaStars.slnx.
		/// </summary>
		public static string FindDefsFolder(string dir)
		{
			for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
			{
				if (System.IO.File.Exists(Path.Combine(d.FullName, "ArenaStars.slnx")))
					return Path.Combine(d.FullName, "server", "defs");
			}
			return null;
		}
	}
}
