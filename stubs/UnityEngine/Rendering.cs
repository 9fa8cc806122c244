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
		Mirror,
		MirrorOnce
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
		VisibleInsideMask,
		VisibleOutsideMask
	}

	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	/// <summary>Shader property names and their ids, shared by materials and property blocks; global values.</summary>
	public class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

		static readonly List<string> names = new List<string>();

		static readonly Dictionary<int, float> globalFloats = new Dictionary<int, float>();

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
			globalFloats[nameID] = value;
		}

		public static float GetGlobalFloat(int nameID)
		{
			return globalFloats.TryGetValue(nameID, out float v) ? v : 0f;
		}
	}

	/// <summary>Property values by shader property id, as kept by materials, property blocks and renderers.</summary>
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
		internal PropertyValues properties = new PropertyValues();

		internal HashSet<string> keywords = new HashSet<string>();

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
			properties = source.properties.Copy();
			keywords = new HashSet<string>(source.keywords);
		}

		public void SetFloat(string name, float value)
		{
			SetFloat(Shader.PropertyToID(name), value);
		}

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

		public void SetColor(string name, Color value)
		{
			SetColor(Shader.PropertyToID(name), value);
		}

		public void SetColor(int nameID, Color value)
		{
			properties.values[nameID] = value;
		}

		public Color GetColor(string name)
		{
			return GetColor(Shader.PropertyToID(name));
		}

		public Color GetColor(int nameID)
		{
			return properties.values.TryGetValue(nameID, out object v) && v is Color c ? c : Color.white;
		}

		public void SetVector(string name, Vector4 value)
		{
			SetVector(Shader.PropertyToID(name), value);
		}

		public void SetVector(int nameID, Vector4 value)
		{
			properties.values[nameID] = value;
		}

		public Vector4 GetVector(string name)
		{
			return GetVector(Shader.PropertyToID(name));
		}

		public Vector4 GetVector(int nameID)
		{
			return properties.Get<Vector4>(nameID);
		}

		public void SetTexture(string name, Texture value)
		{
			SetTexture(Shader.PropertyToID(name), value);
		}

		public void SetTexture(int nameID, Texture value)
		{
			properties.values[nameID] = value;
		}

		public Texture GetTexture(string name)
		{
			return GetTexture(Shader.PropertyToID(name));
		}

		public Texture GetTexture(int nameID)
		{
			return properties.Get<Texture>(nameID);
		}

		public void EnableKeyword(string keyword)
		{
			keywords.Add(keyword);
		}

		public bool IsKeywordEnabled(string keyword)
		{
			return keywords.Contains(keyword);
		}
	}

	/// <summary>Per-renderer property overrides; a renderer keeps a copy of what it was given.</summary>
	public sealed class MaterialPropertyBlock
	{
		internal PropertyValues properties = new PropertyValues();

		public void Clear()
		{
			properties.values.Clear();
		}

		public void SetFloat(string name, float value)
		{
			SetFloat(Shader.PropertyToID(name), value);
		}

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

		public void SetColor(string name, Color value)
		{
			SetColor(Shader.PropertyToID(name), value);
		}

		public void SetColor(int nameID, Color value)
		{
			properties.values[nameID] = value;
		}

		public Color GetColor(string name)
		{
			return GetColor(Shader.PropertyToID(name));
		}

		public Color GetColor(int nameID)
		{
			return properties.Get<Color>(nameID);
		}

		public void SetVector(string name, Vector4 value)
		{
			SetVector(Shader.PropertyToID(name), value);
		}

		public void SetVector(int nameID, Vector4 value)
		{
			properties.values[nameID] = value;
		}

		public Vector4 GetVector(string name)
		{
			return GetVector(Shader.PropertyToID(name));
		}

		public Vector4 GetVector(int nameID)
		{
			return properties.Get<Vector4>(nameID);
		}

		public void SetTexture(string name, Texture value)
		{
			SetTexture(Shader.PropertyToID(name), value);
		}

		public void SetTexture(int nameID, Texture value)
		{
			properties.values[nameID] = value;
		}

		public Texture GetTexture(string name)
		{
			return GetTexture(Shader.PropertyToID(name));
		}

		public Texture GetTexture(int nameID)
		{
			return properties.Get<Texture>(nameID);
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
		public Sprite sprite;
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

	public class MeshRenderer : Renderer
	{
	}

	public class Texture : Object
	{
		internal int texWidth;

		internal int texHeight;

		public TextureWrapMode wrapMode;

		public virtual int width
		{
			get { return texWidth; }
			set { texWidth = value; }
		}

		public virtual int height
		{
			get { return texHeight; }
			set { texHeight = value; }
		}
	}

	/// <summary>A texture with a pixel buffer of 8-bit RGBA, rows from the bottom up.</summary>
	public class Texture2D : Texture
	{
		internal Color32[] pixels;

		Action syncRaw;

		/// <summary>How many times Apply was called (inspection).</summary>
		public int AppliedCount { get; private set; }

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

		public override int width
		{
			get { return texWidth; }
			set { throw new InvalidOperationException("Texture2D width is read-only"); }
		}

		public override int height
		{
			get { return texHeight; }
			set { throw new InvalidOperationException("Texture2D height is read-only"); }
		}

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

		public Color32[] GetPixels32()
		{
			SyncFromRaw();
			return (Color32[])pixels.Clone();
		}

		public Color GetPixel(int x, int y)
		{
			SyncFromRaw();
			x = Math.Clamp(x, 0, texWidth - 1);
			y = Math.Clamp(y, 0, texHeight - 1);
			Color32 p = pixels[y * texWidth + x];
			return new Color(p.r / 255f, p.g / 255f, p.b / 255f, p.a / 255f);
		}

		public void Apply()
		{
			SyncFromRaw();
			AppliedCount++;
		}
	}

	public class RenderTexture : Texture
	{
		public int depth;

		public RenderTextureFormat format;

		public bool autoGenerateMips = true;

		public bool useMipMap;

		bool created;

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			texWidth = width;
			texHeight = height;
			this.depth = depth;
			this.format = format;
		}

		public override int width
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

		public override int height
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

		public bool IsCreated()
		{
			return created;
		}
	}

	public class Sprite : Object
	{
		Texture2D spriteTexture;

		Rect spriteRect;

		Vector2 spritePivot;

		float ppu;

		Vector4 spriteBorder;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default(Vector4))
		{
			return new Sprite { spriteTexture = texture, spriteRect = rect, spritePivot = pivot, ppu = pixelsPerUnit, spriteBorder = border, name = texture ? texture.name : "" };
		}

		public Texture2D texture => spriteTexture;

		public Rect rect => spriteRect;

		/// <summary>The pivot in pixels from the rect's bottom-left corner (Create takes it as a fraction).</summary>
		public Vector2 pivot => new Vector2(spritePivot.x * spriteRect.width, spritePivot.y * spriteRect.height);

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

		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);

		public RenderTexture targetTexture;

		public bool forceIntoRenderTexture;

		internal List<KeyValuePair<CameraEvent, CommandBuffer>> commandBuffers = new List<KeyValuePair<CameraEvent, CommandBuffer>>();

		/// <summary>The first enabled camera tagged MainCamera in an active object.</summary>
		public static Camera main => GameObject.All.Where(g => g.activeInHierarchy && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

		public int pixelWidth => (int)((targetTexture ? targetTexture.width : Screen.width) * rect.width);

		public int pixelHeight => (int)((targetTexture ? targetTexture.height : Screen.height) * rect.height);

		internal float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;

		public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
		{
			commandBuffers.Add(new KeyValuePair<CameraEvent, CommandBuffer>(evt, buffer));
		}

		public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
		{
			commandBuffers.RemoveAll(p => p.Key == evt && p.Value == buffer);
		}

		public CommandBuffer[] GetCommandBuffers(CameraEvent evt)
		{
			return commandBuffers.Where(p => p.Key == evt).Select(p => p.Value).ToArray();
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
			public Color color;

			public MinMaxGradient(Color color)
			{
				this.color = color;
			}

			public static implicit operator MinMaxGradient(Color color)
			{
				return new MinMaxGradient(color);
			}
		}

		/// <summary>A view of the system's main settings; writes go to the system.</summary>
		public struct MainModule
		{
			readonly ParticleSystem system;

			internal MainModule(ParticleSystem system)
			{
				this.system = system;
			}

			public MinMaxGradient startColor
			{
				get { return system.startColor; }
				set { system.startColor = value; }
			}
		}

		/// <summary>A view of the system's emission settings; writes go to the system.</summary>
		public struct EmissionModule
		{
			readonly ParticleSystem system;

			internal EmissionModule(ParticleSystem system)
			{
				this.system = system;
			}

			public bool enabled
			{
				get { return system.emissionEnabled; }
				set { system.emissionEnabled = value; }
			}
		}

		internal MinMaxGradient startColor = new MinMaxGradient(Color.white);

		internal bool emissionEnabled = true;

		bool playing;

		public MainModule main => new MainModule(this);

		public EmissionModule emission => new EmissionModule(this);

		public bool isPlaying => playing;

		/// <summary>How many times Play was called (inspection).</summary>
		public int PlayCount { get; private set; }

		public void Play()
		{
			playing = true;
			PlayCount++;
		}

		public void Stop()
		{
			playing = false;
		}
	}

	public static class Gizmos
	{
		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}
	}
}
