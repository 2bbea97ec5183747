// Part of the stand-in game server: the game's defs read from server/defs, and data.tar.gz packed from them.
using System;
using System.Collections.Generic;
using System.Formats.Tar;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json.Nodes;

namespace StandInServer
{
	/// <summary>
	/// The def files by their path relative to server/defs (without ".json"), and every def object
	/// (one holding an "id") found in them, grouped by file. Rules look defs up by file and id.
	/// </summary>
	public class Defs
	{
		public readonly string root;
		public readonly byte[] dataTarGz;
		readonly Dictionary<string, JsonNode> _files = new Dictionary<string, JsonNode>();

		public Defs(string root)
		{
			this.root = root;
			if (root != null && Directory.Exists(root))
			{
				foreach (string path in Directory.GetFiles(root, "*.json", SearchOption.AllDirectories).OrderBy(p => p, StringComparer.Ordinal))
				{
					string name = Rel(path).Replace(".json", string.Empty);
					try { _files[name] = JsonNode.Parse(File.ReadAllText(path)); }
					catch (Exception e) { Console.Error.WriteLine("[defs] " + name + ": " + e.Message); }
				}
			}
			dataTarGz = Pack();
		}

		string Rel(string path)
		{
			return Path.GetRelativePath(root, path).Replace('\\', '/');
		}

		/// <summary>
		/// A gzipped tar of every file under the defs folder, entry names relative to it
		/// (e.g. units/minion.json), as the game's ReadDataFromTarGzFile reads it.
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
							tar.WriteEntry(path, Rel(path));
					}
				}
				return mem.ToArray();
			}
		}

		/// <summary>
		/// Every def object in the files whose name contains fileKey (case-insensitive).
		/// </summary>
		public List<JsonObject> All(string fileKey)
		{
			var list = new List<JsonObject>();
			foreach (var pair in _files)
			{
				if (pair.Key.IndexOf(fileKey, StringComparison.OrdinalIgnoreCase) >= 0)
					Collect(pair.Value, list);
			}
			return list;
		}

		static void Collect(JsonNode node, List<JsonObject> list)
		{
			if (node is JsonObject obj)
			{
				if (obj.ContainsKey("id"))
				{
					list.Add(obj);
					return;
				}
				foreach (var child in obj)
					Collect(child.Value, list);
			}
			else if (node is JsonArray arr)
			{
				foreach (var child in arr)
					Collect(child, list);
			}
		}

		public JsonObject Find(string fileKey, long id)
		{
			return All(fileKey).FirstOrDefault(d => Int(d, "id", -1) == id);
		}

		/// <summary>
		/// The first value named key anywhere in the files whose name contains fileKey.
		/// </summary>
		public JsonNode Value(string fileKey, string key)
		{
			foreach (var pair in _files)
			{
				if (pair.Key.IndexOf(fileKey, StringComparison.OrdinalIgnoreCase) >= 0)
				{
					JsonNode found = Search(pair.Value, key);
					if (found != null)
						return found;
				}
			}
			return null;
		}

		public long IntValue(string fileKey, string key, long def)
		{
			return Value(fileKey, key) is JsonValue v && v.TryGetValue(out double d) ? (long)d : def;
		}

		static JsonNode Search(JsonNode node, string key)
		{
			if (node is JsonObject obj)
			{
				if (obj.TryGetPropertyValue(key, out JsonNode v) && v != null)
					return v;
				foreach (var child in obj)
				{
					JsonNode found = Search(child.Value, key);
					if (found != null)
						return found;
				}
			}
			else if (node is JsonArray arr)
			{
				foreach (var child in arr)
				{
					JsonNode found = Search(child, key);
					if (found != null)
						return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Reads the first of the given keys that the object holds as a number (or bool), else def.
		/// </summary>
		public static long Int(JsonNode node, string keys, long def)
		{
			if (node is JsonObject obj)
			{
				foreach (string key in keys.Split('|'))
				{
					if (obj.TryGetPropertyValue(key, out JsonNode v) && v is JsonValue val)
					{
						if (val.TryGetValue(out long l)) return l;
						if (val.TryGetValue(out double d)) return (long)d;
						if (val.TryGetValue(out bool b)) return b ? 1 : 0;
					}
				}
			}
			return def;
		}

		public static double Num(JsonNode node, string keys, double def)
		{
			if (node is JsonObject obj)
			{
				foreach (string key in keys.Split('|'))
				{
					if (obj.TryGetPropertyValue(key, out JsonNode v) && v is JsonValue val && val.TryGetValue(out double d))
						return d;
				}
			}
			return def;
		}

		public static bool Bool(JsonNode node, string key, bool def)
		{
			return Int(node, key, def ? 1 : 0) != 0;
		}

		public static JsonNode Get(JsonNode node, string keys)
		{
			if (node is JsonObject obj)
			{
				foreach (string key in keys.Split('|'))
				{
					if (obj.TryGetPropertyValue(key, out JsonNode v) && v != null)
						return v;
				}
			}
			return null;
		}

		/// <summary>
		/// Finds the repository's server/defs folder by walking up from dir to the folder holding
		/// ArenaStars.slnx.
		/// </summary>
		public static string FindDefsFolder(string dir)
		{
			for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
			{
				if (File.Exists(Path.Combine(d.FullName, "ArenaStars.slnx")))
					return Path.Combine(d.FullName, "server", "defs");
			}
			return null;
		}
	}
}
