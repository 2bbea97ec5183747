// Part of the stand-in for Unity's engine: renderers, materials, shaders, textures, sprites, meshes, sorting groups, Gizmos.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		public static int PropertyToID(string name)
		{
			lock (ids)
			{
				if (!ids.TryGetValue(name, out var id)) { id = ids.Count + 1; ids[name] = id; }
				return id;
			}
		}
		public static Shader Find(string name)
		{
			lock (shaders)
			{
				if (!shaders.TryGetValue(name, out var s)) { s = new Shader { name = name }; shaders[name] = s; }
				return s;
			}
		}
	}

	// Property values by id, shared by materials and property blocks.
	[Serializable]
	internal sealed class ShaderProperties
	{
		public Dictionary<int, Color> colors = new Dictionary<int, Color>();
		public Dictionary<int, float> floats = new Dictionary<int, float>();
		public Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
		public Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
		public bool IsEmpty => colors.Count + floats.Count + vectors.Count + textures.Count == 0;
		public void CopyFrom(ShaderProperties o)
		{
			colors = new Dictionary<int, Color>(o.colors); floats = new Dictionary<int, float>(o.floats);
			vectors = new Dictionary<int, Vector4>(o.vectors); textures = new Dictionary<int, Texture>(o.textures);
		}
		public void Clear() { colors.Clear(); floats.Clear(); vectors.Clear(); textures.Clear(); }
	}

	public class Material : Object
	{
		static readonly int colorId = Shader.PropertyToID("_Color"), mainTexId = Shader.PropertyToID("_MainTex"),
			offsetId = Shader.PropertyToID("_MainTex_Offset"), scaleId = Shader.PropertyToID("_MainTex_Scale");
		[NonSerialized] internal ShaderProperties props = new ShaderProperties();
		[NonSerialized] readonly HashSet<string> keywords = new HashSet<string>();
		public Shader shader { get; set; }
		public int renderQueue { get; set; } = -1;

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			renderQueue = source.renderQueue;
			CopyPropertiesFromMaterial(source);
		}

		internal override Object CloneAsset() { var m = new Material(this); m.name = name + "(Clone)"; return m; }

		public void CopyPropertiesFromMaterial(Material mat)
		{
			props.CopyFrom(mat.props);
			keywords.Clear();
			keywords.UnionWith(mat.keywords);
		}

		public Color color { get => GetColor(colorId); set => SetColor(colorId, value); }
		public Texture mainTexture { get => GetTexture(mainTexId); set => SetTexture(mainTexId, value); }
		public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
		public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }

		public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
		public bool HasProperty(int id) => props.colors.ContainsKey(id) || props.floats.ContainsKey(id) || props.vectors.ContainsKey(id) || props.textures.ContainsKey(id);
		public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
		public void SetColor(int id, Color value) => props.colors[id] = value;
		public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
		public Color GetColor(int id) => props.colors.TryGetValue(id, out var c) ? c : (id == colorId ? Color.white : default);
		public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
		public void SetFloat(int id, float value) => props.floats[id] = value;
		public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
		public float GetFloat(int id) => props.floats.TryGetValue(id, out var f) ? f : 0f;
		public void SetInt(string name, int value) => SetFloat(name, value);
		public int GetInt(string name) => (int)GetFloat(name);
		public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
		public void SetVector(int id, Vector4 value) => props.vectors[id] = value;
		public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
		public Vector4 GetVector(int id) => props.vectors.TryGetValue(id, out var v) ? v : default;
		public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
		public void SetTexture(int id, Texture value) => props.textures[id] = value;
		public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
		public Texture GetTexture(int id) => props.textures.TryGetValue(id, out var t) ? t : null;
		public void SetTextureOffset(string name, Vector2 v) { var k = Shader.PropertyToID(name + "_Offset"); props.vectors[k] = new Vector4(v.x, v.y, 0, 0); }
		public Vector2 GetTextureOffset(string name) => props.vectors.TryGetValue(Shader.PropertyToID(name + "_Offset"), out var v) ? new Vector2(v.x, v.y) : Vector2.zero;
		public void SetTextureScale(string name, Vector2 v) { var k = Shader.PropertyToID(name + "_Scale"); props.vectors[k] = new Vector4(v.x, v.y, 0, 0); }
		public Vector2 GetTextureScale(string name) => props.vectors.TryGetValue(Shader.PropertyToID(name + "_Scale"), out var v) ? new Vector2(v.x, v.y) : Vector2.one;

		public void EnableKeyword(string keyword) => keywords.Add(keyword);
		public void DisableKeyword(string keyword) => keywords.Remove(keyword);
		public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
		public string[] shaderKeywords { get => new List<string>(keywords).ToArray(); set { keywords.Clear(); if (value != null) keywords.UnionWith(value); } }
	}

	public sealed class MaterialPropertyBlock
	{
		internal readonly ShaderProperties props = new ShaderProperties();
		public bool isEmpty => props.IsEmpty;
		public void Clear() => props.Clear();
		public void SetColor(string name, Color value) => props.colors[Shader.PropertyToID(name)] = value;
		public void SetColor(int id, Color value) => props.colors[id] = value;
		public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
		public Color GetColor(int id) => props.colors.TryGetValue(id, out var c) ? c : default;
		public void SetFloat(string name, float value) => props.floats[Shader.PropertyToID(name)] = value;
		public void SetFloat(int id, float value) => props.floats[id] = value;
		public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
		public float GetFloat(int id) => props.floats.TryGetValue(id, out var f) ? f : 0f;
		public void SetVector(int id, Vector4 value) => props.vectors[id] = value;
		public void SetVector(string name, Vector4 value) => props.vectors[Shader.PropertyToID(name)] = value;
		public void SetTexture(int id, Texture value) => props.textures[id] = value;
		public void SetTexture(string name, Texture value) => props.textures[Shader.PropertyToID(name)] = value;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] shared = new Material[0];
		// Materials this renderer instantiated for itself through .material.
		[NonSerialized] readonly HashSet<Material> owned = new HashSet<Material>();
		readonly ShaderProperties block = new ShaderProperties();
		public string sortingLayerName = "Default";
		public int sortingOrder;
		public int sortingLayerID;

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
		// First use copies the shared material so that changes stay with this renderer.
		public Material material
		{
			get
			{
				var m = sharedMaterial;
				if (m != null && owned.Contains(m)) return m;
				var own = m != null ? (Material)m.CloneAsset() : new Material((Shader)null) { name = "Default-Material" };
				if (m != null) own.name = m.name + " (Instance)";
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
						var own = (Material)shared[i].CloneAsset();
						own.name = shared[i].name + " (Instance)";
						owned.Add(own);
						shared[i] = own;
					}
				return (Material[])shared.Clone();
			}
			set => sharedMaterials = value;
		}
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		public Bounds bounds => new Bounds(transform.position, Vector3.zero);
		public bool HasPropertyBlock() => !block.IsEmpty;
		public void GetPropertyBlock(MaterialPropertyBlock dest) => dest.props.CopyFrom(block);
		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			if (properties == null) block.Clear(); else block.CopyFrom(properties.props);
		}
	}

	public class MeshRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX, flipY;
	}

	public sealed class TrailRenderer : Renderer
	{
		public float time = 5f;
		public float startWidth = 1f, endWidth = 1f;
		public float widthMultiplier = 1f;
		public bool emitting = true;
		public Gradient colorGradient = new Gradient();
		public Color startColor { get => colorGradient.Evaluate(0f); }
		public Color endColor { get => colorGradient.Evaluate(1f); }
		public int positionCount { get; private set; }
		public void Clear() => positionCount = 0;
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
	}

	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public sealed class Texture2D : Texture
	{
		// The encoded image this texture was loaded from; nothing is decoded beyond its size.
		internal byte[] encoded;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
		public void Apply() { }
		// Reads the size from a PNG or JPEG header; other data gives Unity's 8x8 stand-in picture.
		public bool LoadImage(byte[] data)
		{
			encoded = data;
			if (ImageSize(data, out int w, out int h)) { width = w; height = h; return true; }
			width = height = 8;
			return false;
		}
		internal static bool ImageSize(byte[] d, out int w, out int h)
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

	[Serializable]
	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public Vector2 center => new Vector2(x + width / 2, y + height / 2);
		public Vector2 size => new Vector2(width, height);
		public float xMin => x; public float yMin => y; public float xMax => x + width; public float yMax => y + height;
		public bool Contains(Vector2 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
			new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		Bounds? explicitBounds;
		public Bounds bounds
		{
			get
			{
				if (explicitBounds.HasValue || vertices.Length == 0) return explicitBounds ?? default;
				var b = new Bounds(vertices[0], Vector3.zero);
				foreach (var v in vertices) b.Encapsulate(v);
				return b;
			}
			set => explicitBounds = value;
		}
		public void RecalculateBounds() { explicitBounds = null; }
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; explicitBounds = null; }
		internal override Object CloneAsset()
		{
			var m = (Mesh)base.CloneAsset();
			m.vertices = (Vector3[])vertices.Clone();
			m.triangles = (int[])triangles.Clone();
			return m;
		}
	}

	public sealed class MeshFilter : Component
	{
		Mesh sharedMeshRef;
		[NonSerialized] bool ownsMesh;
		public Mesh sharedMesh { get => sharedMeshRef; set { sharedMeshRef = value; ownsMesh = false; } }
		// Like Renderer.material: first use copies the shared mesh for this filter.
		public Mesh mesh
		{
			get
			{
				if (sharedMeshRef != null && !ownsMesh) { sharedMeshRef = (Mesh)sharedMeshRef.CloneAsset(); ownsMesh = true; }
				return sharedMeshRef;
			}
			set { sharedMeshRef = value; ownsMesh = value != null; }
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}

namespace UnityEngine.Rendering
{
	public sealed class SortingGroup : Behaviour
	{
		public string sortingLayerName = "Default";
		public int sortingOrder;
		public int sortingLayerID;
	}
}
