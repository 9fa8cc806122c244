// Stand-in for the Unity engine (UnityEngine): sprites, textures, materials, renderers, cameras and particle
// systems. Nothing is drawn; the values set on them are kept so that a run or a test can read them back. Images
// are decoded for real by the StbImageSharp package. Not the engine; written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using StbImageSharp;
using Unity.Collections;
using UnityEngine.Experimental.Rendering;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public enum TextureWrapMode
	{
		Repeat,
		Clamp,
		Mirror
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		ARGBHalf = 2
	}

	public enum SpriteMeshType
	{
		FullRect,
		Tight
	}

	public enum SpriteMaskInteraction
	{
		None,
		VisibleInsideMask
	}

	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Nothing = 4
	}

	/// <summary>Shader property names and their ids, shared by materials and property blocks.</summary>
	public class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

		static readonly List<string> names = new List<string>();

		public static int PropertyToID(string name)
		{
			if (!ids.TryGetValue(name, out int id))
			{
				id = names.Count;
				names.Add(name);
				ids[name] = id;
			}
			return id;
		}

		public static void SetGlobalFloat(int nameID, float value)
		{
		}
	}

	/// <summary>Property values by shader property id, as kept by property blocks and renderers.</summary>
	internal sealed class PropertyValues
	{
		internal readonly Dictionary<int, object> values = new Dictionary<int, object>();

		internal PropertyValues Copy()
		{
			PropertyValues copy = new PropertyValues();
			foreach (KeyValuePair<int, object> p in values)
			{
				copy.values[p.Key] = p.Value;
			}
			return copy;
		}

		internal T Get<T>(int id)
		{
			return values.TryGetValue(id, out object v) && v is T t ? t : default(T);
		}
	}

	public class Material : Object
	{
		public Shader shader;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader?.name ?? "";
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
		}

		public void SetTexture(string name, Texture value)
		{
		}

		public void EnableKeyword(string keyword)
		{
		}
	}

	/// <summary>Per-renderer property overrides; a renderer keeps a copy of what it was given.</summary>
	public sealed class MaterialPropertyBlock
	{
		internal PropertyValues properties = new PropertyValues();

		public void SetFloat(int nameID, float value)
		{
			properties.values[nameID] = value;
		}

		public float GetFloat(string name)
		{
			return GetFloat(Shader.PropertyToID(name));
		}

		public float GetFloat(int nameID)
		{
			return properties.Get<float>(nameID);
		}

		public void SetColor(int nameID, Color value)
		{
			properties.values[nameID] = value;
		}

		public void SetVector(int nameID, Vector4 value)
		{
			properties.values[nameID] = value;
		}
	}

	public partial class Renderer
	{
		Material shared;

		bool ownsMaterial;

		PropertyValues block = new PropertyValues();

		public int sortingOrder;

		public string sortingLayerName = "Default";

		public Material sharedMaterial
		{
			get { return shared; }
			set
			{
				shared = value;
				ownsMaterial = false;
			}
		}

		/// <summary>The renderer's own copy of its material, made on first use, as the engine does.</summary>
		public Material material
		{
			get
			{
				if (!ownsMaterial && shared)
				{
					string sourceName = shared.name;
					shared = new Material(shared);
					shared.name = sourceName + " (Instance)";
					ownsMaterial = true;
				}
				return shared;
			}
			set { sharedMaterial = value; }
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			block = properties == null ? new PropertyValues() : properties.properties.Copy();
		}

		public void GetPropertyBlock(MaterialPropertyBlock dest)
		{
			dest.properties = block.Copy();
		}

		protected internal override void OnCloned(Object source)
		{
			// A copy shares the original's material until it asks for its own; its property block is its own.
			ownsMaterial = false;
			block = block.Copy();
		}
	}

	/// <summary>Sorting layers by name: "Default" is 0, other names get ids as they are first asked for.</summary>
	public static class SortingLayer
	{
		static readonly List<string> layers = new List<string> { "Default" };

		public static int NameToID(string name)
		{
			int i = layers.IndexOf(name);
			if (i < 0)
			{
				layers.Add(name);
				i = layers.Count - 1;
			}
			return i;
		}
	}

	public class SpriteRenderer : Renderer
	{
		Sprite currentSprite;

		Vector2 drawSize = new Vector2(1f, 1f);

		public Color color = Color.white;

		public SpriteMaskInteraction maskInteraction;

		public bool flipX;

		public bool flipY;

		public Sprite sprite
		{
			get { return currentSprite; }
			set
			{
				currentSprite = value;
				if (value)
				{
					drawSize = new Vector2(value.rect.width / value.pixelsPerUnit, value.rect.height / value.pixelsPerUnit);
				}
			}
		}

		/// <summary>The drawn size in units; follows the sprite unless set.</summary>
		public Vector2 size
		{
			get { return drawSize; }
			set { drawSize = value; }
		}
	}

	public class SpriteMask : Renderer
	{
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];

		public Color[] colors = new Color[0];
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class Texture : Object
	{
		internal int texWidth;

		internal int texHeight;

		public TextureWrapMode wrapMode;
	}

	/// <summary>A texture with a pixel buffer of 8-bit RGBA, rows from the bottom up.</summary>
	public class Texture2D : Texture
	{
		internal Color32[] pixels;

		Action syncRaw;

		public Texture2D(int width, int height)
		{
			Resize(width, height);
			name = "";
		}

		public Texture2D(int width, int height, GraphicsFormat format, TextureCreationFlags flags) : this(width, height)
		{
		}

		internal void Resize(int width, int height)
		{
			texWidth = Math.Max(width, 1);
			texHeight = Math.Max(height, 1);
			pixels = new Color32[texWidth * texHeight];
			syncRaw = null;
		}

		public int width => texWidth;

		public int height => texHeight;

		/// <summary>The pixel data itself as an array of T: writes through it change the texture.</summary>
		public NativeArray<T> GetRawTextureData<T>() where T : struct
		{
			if (typeof(T) == typeof(Color32))
			{
				return NativeArray<T>.View((T[])(object)pixels);
			}
			// Another element type reads a copy of the bytes, which is written back before the pixels are next used.
			SyncFromRaw();
			T[] items = MemoryMarshal.Cast<byte, T>(MemoryMarshal.AsBytes(pixels.AsSpan())).ToArray();
			syncRaw = () => MemoryMarshal.Cast<T, byte>(items.AsSpan()).CopyTo(MemoryMarshal.AsBytes(pixels.AsSpan()));
			return NativeArray<T>.View(items);
		}

		void SyncFromRaw()
		{
			syncRaw?.Invoke();
		}

		public void Apply()
		{
			SyncFromRaw();
		}
	}

	public class RenderTexture : Texture
	{
		public int depth;

		public bool autoGenerateMips = true;

		public bool useMipMap;

		bool created;

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			texWidth = width;
			texHeight = height;
			this.depth = depth;
		}

		public int width
		{
			get { return texWidth; }
			set
			{
				if (created)
				{
					throw new InvalidOperationException("Setting the size of a created RenderTexture is not supported");
				}
				texWidth = value;
			}
		}

		public int height
		{
			get { return texHeight; }
			set
			{
				if (created)
				{
					throw new InvalidOperationException("Setting the size of a created RenderTexture is not supported");
				}
				texHeight = value;
			}
		}

		public bool Create()
		{
			created = true;
			return true;
		}

		public void Release()
		{
			created = false;
		}
	}

	public class Sprite : Object
	{
		Texture2D spriteTexture;

		Rect spriteRect;

		float ppu;

		Vector4 spriteBorder;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default(Vector4))
		{
			return new Sprite { spriteTexture = texture, spriteRect = rect, ppu = pixelsPerUnit, spriteBorder = border, name = texture ? texture.name : "" };
		}

		public Texture2D texture => spriteTexture;

		public Rect rect => spriteRect;

		public float pixelsPerUnit => ppu;

		/// <summary>Left, bottom, right, top border in pixels.</summary>
		public Vector4 border => spriteBorder;

		/// <summary>The texture coordinates of the four corners: top left, top right, bottom left, bottom right.</summary>
		public Vector2[] uv
		{
			get
			{
				float w = spriteTexture ? spriteTexture.width : 1f;
				float h = spriteTexture ? spriteTexture.height : 1f;
				float x0 = spriteRect.x / w;
				float x1 = (spriteRect.x + spriteRect.width) / w;
				float y0 = spriteRect.y / h;
				float y1 = (spriteRect.y + spriteRect.height) / h;
				return new[] { new Vector2(x0, y1), new Vector2(x1, y1), new Vector2(x0, y0), new Vector2(x1, y0) };
			}
		}
	}

	public static class ImageConversion
	{
		/// <summary>Decodes a PNG or JPG into the texture, resizing it; false when the data is no image.</summary>
		public static bool LoadImage(Texture2D tex, byte[] data)
		{
			ImageResult image;
			try
			{
				image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return false;
			}
			if (image == null || image.Width <= 0 || image.Height <= 0)
			{
				return false;
			}
			tex.Resize(image.Width, image.Height);
			int w = image.Width;
			byte[] src = image.Data;
			for (int y = 0; y < image.Height; y++)
			{
				// Decoded rows run top down; the texture's rows run bottom up.
				int row = (image.Height - 1 - y) * w * 4;
				for (int x = 0; x < w; x++)
				{
					int i = row + x * 4;
					tex.pixels[y * w + x] = new Color32(src[i], src[i + 1], src[i + 2], src[i + 3]);
				}
			}
			tex.Apply();
			return true;
		}
	}

	public class Camera : Behaviour
	{
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		public float fieldOfView = 60f;

		public bool orthographic;

		public float orthographicSize = 5f;

		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

		public RenderTexture targetTexture;

		public bool forceIntoRenderTexture;

		/// <summary>The first enabled camera tagged MainCamera in an active object.</summary>
		public static Camera main => GameObject.All.Where(g => g.activeInHierarchy && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

		public int pixelWidth => (int)((targetTexture ? targetTexture.width : Screen.width) * rect.width);

		public int pixelHeight => (int)((targetTexture ? targetTexture.height : Screen.height) * rect.height);

		internal float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;

		public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
		{
		}

		public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
		{
		}

		/// <summary>A ray from the camera through a screen point (pixels from the bottom left).</summary>
		public Ray ScreenPointToRay(Vector3 pos)
		{
			float nx = pixelWidth == 0 ? 0f : pos.x / pixelWidth * 2f - 1f;
			float ny = pixelHeight == 0 ? 0f : pos.y / pixelHeight * 2f - 1f;
			Transform t = transform;
			if (orthographic)
			{
				Vector3 origin = t.position + t.right * (nx * orthographicSize * aspect) + t.up * (ny * orthographicSize);
				return new Ray(origin, t.forward);
			}
			float tan = (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
			Vector3 dir = t.forward + t.right * (nx * tan * aspect) + t.up * (ny * tan);
			return new Ray(t.position, dir / dir.magnitude);
		}
	}

	public class ParticleSystem : Component
	{
		public struct MinMaxGradient
		{
			public MinMaxGradient(Color color)
			{
			}
		}

		public struct MainModule
		{
			public MinMaxGradient startColor
			{
				set { }
			}
		}

		public struct EmissionModule
		{
			public bool enabled
			{
				set { }
			}
		}

		public MainModule main => new MainModule();

		public EmissionModule emission => new EmissionModule();

		public void Play()
		{
		}

		public void Stop()
		{
		}
	}

	public static class Gizmos
	{
		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}
	}
}
