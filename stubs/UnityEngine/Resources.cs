// Part of the stand-in for Unity's engine: Resources and AssetBundle, answering placeholder prefabs built from the game's classes, and text files under Assets/Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;
		internal TextAsset(byte[] data) { this.data = data; }
		public string text => new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
	}

	public static class Resources
	{
		static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		// Stand-in only: the host's asset data, parts a named prefab holds beyond its finder fields (or their nesting).
		public static readonly Dictionary<string, Action<GameObject>> prefabParts = new Dictionary<string, Action<GameObject>>();
		// Stand-in only: the component class a prefab holds where its name is not that class's.
		public static readonly Dictionary<string, Type> prefabClasses = new Dictionary<string, Type>();

		public static T Load<T>(string path) where T : Object
		{
			lock (cache)
			{
				if (!cache.TryGetValue((path, typeof(T)), out var o))
				{
					o = Placeholders.Make(path, typeof(T), prefabs);
					cache[(path, typeof(T))] = o;
				}
				return (T)o;
			}
		}
	}

	// A load the stand-in finishes at once.
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone => true;
	}

	public sealed class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle bundle;
		public AssetBundle assetBundle => bundle;
	}

	// A bundle answers every name with a placeholder, like Resources; its file need not exist.
	public sealed class AssetBundle : Object
	{
		readonly Dictionary<(string, Type), Object> assets = new Dictionary<(string, Type), Object>();
		readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		public static AssetBundleCreateRequest LoadFromFileAsync(string path) =>
			new AssetBundleCreateRequest { bundle = new AssetBundle { name = Path.GetFileName(path) } };

		public T LoadAsset<T>(string name) where T : Object
		{
			if (!assets.TryGetValue((name, typeof(T)), out var o))
			{
				o = Placeholders.Make(name, typeof(T), prefabs);
				assets[(name, typeof(T))] = o;
			}
			return (T)o;
		}
	}

	static class Placeholders
	{
		// One prefab per path, whichever type it is asked for as.
		internal static Object Make(string path, Type type, Dictionary<string, GameObject> prefabs)
		{
			string name = Path.GetFileNameWithoutExtension(path.Replace('\\', '/').TrimEnd('/'));
			if (type == typeof(TextAsset))
			{
				var file = TextFile(path);
				return file != null ? new TextAsset(File.ReadAllBytes(file)) { name = name } : null;
			}
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				if (!prefabs.TryGetValue(path, out var prefab)) prefabs[path] = prefab = Prefab(name);
				if (type == typeof(GameObject)) return prefab;
				// Asked for a component the class does not hold: the prefab holds one on its root.
				if (prefab.GetComponent(type) == null && !type.IsAbstract)
				{
					PlayerLoop.buildingAssets++;
					try { prefab.AddComponent(type); } finally { PlayerLoop.buildingAssets--; }
				}
				return prefab.GetComponent(type);
			}
			if (type == typeof(Sprite)) return new Sprite(new Texture2D(8, 8) { name = name }) { name = name };
			if (type == typeof(Material)) return new Material((Shader)null) { name = name };
			if (!type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
			{
				var o = (Object)Activator.CreateInstance(type);
				o.name = name;
				return o;
			}
			return null;
		}

		// A text asset's file under Assets/Resources, whatever its extension.
		static string TextFile(string path)
		{
			var full = Path.Combine(Application.dataPath, "Resources", path);
			var dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			foreach (var f in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
				if (!f.EndsWith(".meta")) return f;
			return null;
		}

		// The component class of that name, one child per Name_Type finder field; a blank object if no class matches.
		internal static GameObject Prefab(string name)
		{
			PlayerLoop.buildingAssets++;
			try
			{
				var root = new GameObject(name);
				var type = Resources.prefabClasses.TryGetValue(name, out var named) ? named : FindClass(name);
				if (type == null) return Parts(root);
				root.AddComponent(type);
				var children = new Dictionary<string, GameObject>();
				var chain = new List<Type>();
				for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) chain.Insert(0, t);
				foreach (var t in chain)
					foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					{
						var ft = f.FieldType;
						if (!f.Name.EndsWith("_" + ft.Name) || f.Name.Length <= ft.Name.Length + 1) continue;
						if (ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft)) continue;
						string part = f.Name.Substring(0, f.Name.Length - ft.Name.Length - 1);
						GameObject target;
						if (part == type.Name || part == name) target = root;
						else if (!children.TryGetValue(part, out target))
						{
							target = new GameObject(part);
							target.transform.SetParent(root.transform, false);
							children[part] = target;
						}
						if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && target.GetComponent(ft) == null)
							target.AddComponent(ft);
					}
				return Parts(root);
			}
			finally { PlayerLoop.buildingAssets--; }
		}

		static GameObject Parts(GameObject root)
		{
			if (Resources.prefabParts.TryGetValue(root.name, out var parts)) parts(root);
			return root;
		}

		static readonly Dictionary<string, Type> classes = new Dictionary<string, Type>();
		static Type FindClass(string name)
		{
			lock (classes)
			{
				if (classes.TryGetValue(name, out var found)) return found;
				Type standIn = null;
				foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
					foreach (var t in types)
					{
						if (t == null || t.Name != name || t.IsAbstract || !typeof(Component).IsAssignableFrom(t)) continue;
						if (t.Assembly == typeof(Object).Assembly || t.Assembly.GetName().Name == "Plugins") standIn ??= t;
						else { found = t; break; }
					}
					if (found != null) break;
				}
				found ??= standIn;
				classes[name] = found;
				return found;
			}
		}
	}
}
