// Part of the stand-in for Unity's engine: renderers, materials, shaders, textures, sprites, meshes, sorting groups, Gizmos.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		public static int PropertyToID(string name)
		{
			lock (ids)
			{
				if (!ids.TryGetValue(name, out var id)) { id = ids.Count + 1; ids[name] = id; }
				return id;
			}
		}
	}

	// Property values by id, shared by materials and property blocks.
	internal sealed class ShaderProperties
	{
		public Dictionary<int, Color> colors = new Dictionary<int, Color>();
		public Dictionary<int, Vector2> vectors = new Dictionary<int, Vector2>();
		public Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
		public void CopyFrom(ShaderProperties o)
		{
			colors = new Dictionary<int, Color>(o.colors);
			vectors = new Dictionary<int, Vector2>(o.vectors);
			textures = new Dictionary<int, Texture>(o.textures);
		}
	}

	public class Material : Object
	{
		static readonly int colorId = Shader.PropertyToID("_Color"), mainTexId = Shader.PropertyToID("_MainTex"),
			offsetId = Shader.PropertyToID("_MainTex_ST_Offset");
		[NonSerialized] internal ShaderProperties props = new ShaderProperties();
		[NonSerialized] readonly HashSet<string> keywords = new HashSet<string>();
		public Shader shader { get; set; }

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			CopyPropertiesFromMaterial(source);
		}

		internal override Object CloneAsset() => new Material(this) { name = name + "(Clone)" };

		public void CopyPropertiesFromMaterial(Material mat)
		{
			props.CopyFrom(mat.props);
			keywords.Clear();
			keywords.UnionWith(mat.keywords);
		}

		public Color color { get => GetColor(colorId); set => SetColor(colorId, value); }
		public Texture mainTexture
		{
			get => props.textures.TryGetValue(mainTexId, out var t) ? t : null;
			set => props.textures[mainTexId] = value;
		}
		public Vector2 mainTextureOffset
		{
			get => props.vectors.TryGetValue(offsetId, out var v) ? v : Vector2.zero;
			set => props.vectors[offsetId] = value;
		}

		public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
		public void SetColor(int id, Color value) => props.colors[id] = value;
		public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
		public Color GetColor(int id) => props.colors.TryGetValue(id, out var c) ? c : (id == colorId ? Color.white : default);

		/// <summary>
		/// Keywords are only kept in a set for copying, while Unity uses them to choose shader
		/// variants.
		/// </summary>
		public void EnableKeyword(string keyword) => keywords.Add(keyword);
		public void DisableKeyword(string keyword) => keywords.Remove(keyword);
	}

	public sealed class MaterialPropertyBlock
	{
		internal readonly ShaderProperties props = new ShaderProperties();
		public void SetColor(int id, Color value) => props.colors[id] = value;
		public void SetColor(string name, Color value) => props.colors[Shader.PropertyToID(name)] = value;
		public Color GetColor(int id) => props.colors.TryGetValue(id, out var c) ? c : default;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] shared = new Material[0];
		// Materials this renderer copied for itself through .material.
		[NonSerialized] readonly HashSet<Material> owned = new HashSet<Material>();
		readonly ShaderProperties block = new ShaderProperties();
		public string sortingLayerName = "Default";
		public int sortingOrder;

		public Material sharedMaterial
		{
			get => shared.Length > 0 ? shared[0] : null;
			set { if (shared.Length == 0) shared = new Material[1]; shared[0] = value; }
		}
		public Material[] sharedMaterials
		{
			get => (Material[])shared.Clone();
			set => shared = value != null ? (Material[])value.Clone() : new Material[0];
		}
		// First use copies the shared material, so that changes stay with this renderer.
		public Material material
		{
			get
			{
				var m = sharedMaterial;
				if (m != null && owned.Contains(m)) return m;
				var own = m != null ? new Material(m) { name = m.name + " (Instance)" } : new Material((Shader)null) { name = "Default-Material" };
				owned.Add(own);
				sharedMaterial = own;
				return own;
			}
			set => sharedMaterial = value;
		}
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < shared.Length; i++)
					if (shared[i] != null && !owned.Contains(shared[i]))
					{
						var own = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
						owned.Add(own);
						shared[i] = own;
					}
				return (Material[])shared.Clone();
			}
		}
		public void GetPropertyBlock(MaterialPropertyBlock dest) => dest.props.CopyFrom(block);
		public void SetPropertyBlock(MaterialPropertyBlock properties) => block.CopyFrom(properties.props);
	}

	public class MeshRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public sealed class TrailRenderer : Renderer
	{
		public float startWidth = 1f;
		public Gradient colorGradient = new Gradient();
		// Points laid down so far; Clear drops them.
		[NonSerialized] internal int positionCount;
		public void Clear() => positionCount = 0;
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode = FilterMode.Bilinear;
	}

	public enum FilterMode { Point, Bilinear, Trilinear }

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		// Reads the size from a PNG or JPEG header; other data gives Unity's 8x8 stand-in picture.
		public bool LoadImage(byte[] data)
		{
			// Only the size is kept, and no pixel data is decoded, unlike Unity, which fills the
			// texture with the image's pixels.
			if (ImageSize(data, out int w, out int h)) { width = w; height = h; return true; }
			width = height = 8;
			return false;
		}
		static bool ImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 24) return false;
			if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
				h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
				return true;
			}
			if (d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length && d[i] == 0xFF)
				{
					int marker = d[i + 1], len = d[i + 2] << 8 | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						h = d[i + 5] << 8 | d[i + 6];
						w = d[i + 7] << 8 | d[i + 8];
						return true;
					}
					i += 2 + len;
				}
			}
			return false;
		}
	}

	public sealed class Sprite : Object
	{
		internal Sprite(Texture2D texture) { this.texture = texture; }
		public Texture2D texture { get; }
	}

	public sealed class Mesh : Object
	{
		public Bounds bounds { get; set; }
	}

	public sealed class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		// Nothing is drawn on the stand-in phone.
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}

namespace UnityEngine.Rendering
{
	public sealed class SortingGroup : Behaviour
	{
		public string sortingLayerName = "Default";
		public int sortingOrder;
	}
}
