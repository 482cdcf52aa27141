// Stand-in for the Unity engine (UnityEngine): textures, sprites, materials, shaders and renderers.
// Nothing is drawn: these keep the values the scripts set and read (sizes, colours, material properties, sorting order).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
	}

	public class Texture2D : Texture
	{
		/// <summary>A blank texture (stand-in extra, used for placeholder assets).</summary>
		public Texture2D() {}
		public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }

		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

		public void ReadPixels(Rect source, int destX, int destY) {}
		public void Apply() {}

		/// <summary>A texture for the bytes of an image file: the size comes from a PNG header, otherwise 0×0.</summary>
		internal static Texture2D FromImageBytes(byte[] bytes, string name)
		{
			var tex = new Texture2D();
			tex.name = name;
			if (IsPng(bytes)) {
				tex.m_Width = BigEndianInt(bytes, 16);
				tex.m_Height = BigEndianInt(bytes, 20);
			}
			return tex;
		}

		internal static bool IsPng(byte[] b)
		{
			return b != null && b.Length >= 24 && b[0] == 0x89 && b[1] == (byte)'P' && b[2] == (byte)'N' && b[3] == (byte)'G';
		}

		static int BigEndianInt(byte[] b, int i) { return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3]; }
	}

	public class RenderTexture : Texture {}

	public class Sprite : Object
	{
		/// <summary>A blank sprite (stand-in extra, used for placeholder assets).</summary>
		public Sprite() {}

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			var s = new Sprite();
			s.texture = texture;
			s.rect = rect;
			s.pivot = pivot;
			if (texture != null) s.name = texture.name;
			return s;
		}
	}

	public class Shader : Object
	{
		/// <summary>A shader named like the one asked for (every name is found).</summary>
		public static Shader Find(string name)
		{
			var s = new Shader();
			s.name = name;
			return s;
		}
	}

	public class Material : Object
	{
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();

		/// <summary>A blank material (stand-in extra, used for placeholder assets and renderers).</summary>
		public Material() {}
		public Material(Shader shader) { this.shader = shader; }
		internal Material(Material source)
		{
			name = source.name + " (Instance)";
			shader = source.shader;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Floats = new Dictionary<string, float>(source.m_Floats);
		}

		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
		public Vector2 mainTextureOffset { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public void SetColor(string propertyName, Color value) { m_Colors[propertyName] = value; }
		/// <summary>A colour never set reads as white.</summary>
		public Color GetColor(string propertyName)
		{
			Color c;
			return m_Colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}
		public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }

		// Instantiate(material) copies fields; the copy gets its own property tables.
		internal override void ResetForClone()
		{
			base.ResetForClone();
			m_Colors = new Dictionary<string, Color>(m_Colors);
			m_Floats = new Dictionary<string, float>(m_Floats);
		}
	}

	/// <summary>Like Unity, material/materials hand back this renderer's own copies of its materials (made on first use),
	/// so setting a colour on one renderer leaves the others that share the prefab's materials alone.</summary>
	public class Renderer : Component
	{
		/// <summary>How many blank material slots a renderer on a placeholder prefab holds (the most any script reads:
		/// Resident reads materials[0..9]).</summary>
		internal const int PlaceholderMaterialSlots = 10;

		Material[] m_Materials;
		bool m_Instanced;

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }

		/// <summary>The renderer's first material; a renderer without any gets a blank one.</summary>
		public Material material
		{
			get
			{
				Material[] m = materials;
				if (m.Length == 0) m_Materials = m = new[] { new Material() };
				return m[0];
			}
			set
			{
				if (m_Materials == null || m_Materials.Length == 0) m_Materials = new Material[1];
				m_Materials[0] = value;
			}
		}

		public Material[] materials
		{
			get
			{
				if (m_Materials == null) {
					bool placeholder = gameObject != null && gameObject.isPlaceholder;
					m_Materials = new Material[placeholder ? PlaceholderMaterialSlots : 0];
					for (int i = 0; i < m_Materials.Length; i++) m_Materials[i] = new Material();
					m_Instanced = true;
				}
				if (!m_Instanced) {
					m_Materials = (Material[])m_Materials.Clone();
					for (int i = 0; i < m_Materials.Length; i++)
						if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]);
					m_Instanced = true;
				}
				return m_Materials;
			}
		}

		internal override void ResetForClone()
		{
			base.ResetForClone();
			m_Instanced = false;
		}
	}

	public class MeshRenderer : Renderer {}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
	}
}
