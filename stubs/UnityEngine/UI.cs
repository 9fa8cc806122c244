// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events and the canvas
// types of UnityEngine): graphics keep their text, colour, alpha, sprite and fill; a graphic marked dirty builds
// its mesh (OnPopulateMesh) at the end of the frame or on Canvas.ForceUpdateCanvases. Nothing is drawn; text sizes
// are a plain estimate (0.5 x font size per character wide, 1.2 x font size per line high). Not the engine;
// written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		readonly List<Action> listeners = new List<Action>();

		public void AddListener(Action call)
		{
			listeners.Add(call);
		}

		public void Invoke()
		{
			foreach (Action a in listeners.ToArray())
			{
				a();
			}
		}
	}

	public class UnityEvent<T0>
	{
		readonly List<Action<T0>> listeners = new List<Action<T0>>();

		public void AddListener(Action<T0> call)
		{
			listeners.Add(call);
		}

		public void RemoveAllListeners()
		{
			listeners.Clear();
		}

		public void Invoke(T0 arg0)
		{
			foreach (Action<T0> a in listeners.ToArray())
			{
				a(arg0);
			}
		}
	}
}

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnEnable()
		{
		}

		protected virtual void OnDisable()
		{
		}
	}
}

namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay,
		ScreenSpaceCamera,
		WorldSpace
	}

	[Flags]
	public enum DrivenTransformProperties
	{
		All = -1
	}

	/// <summary>Which RectTransforms a script drives; nothing locks them here.</summary>
	public struct DrivenRectTransformTracker
	{
		public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties)
		{
		}

		public void Clear()
		{
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class Canvas : Behaviour
	{
		public RenderMode renderMode;

		public float scaleFactor = 1f;

		public float referencePixelsPerUnit = 100f;

		/// <summary>True when no canvas sits above this one.</summary>
		public bool isRootCanvas
		{
			get
			{
				for (Transform t = transform.parent; t != null; t = t.parent)
				{
					if (t.gameObject.GetComponent<Canvas>() != null)
					{
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>Builds the mesh of every dirty graphic now.</summary>
		public static void ForceUpdateCanvases()
		{
			Graphic.RebuildDirty();
		}
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}

	public sealed class CanvasRenderer : Component
	{
		/// <summary>
		/// Does nothing in this stub; Unity's CanvasRenderer.SetAlpha sets the alpha the renderer
		/// multiplies into its vertices.
		/// </summary>
		public void SetAlpha(float alpha)
		{
		}
	}

	public struct TextGenerationSettings
	{
		public Vector2 generationExtents;

		public int fontSize;
	}

	/// <summary>Lays text out by the plain estimate; characterCount is how many characters fit the extents.</summary>
	public class TextGenerator
	{
		public int characterCount { get; private set; }

		public bool Populate(string str, TextGenerationSettings settings)
		{
			str = str ?? "";
			float charWidth = Text.CharWidth(settings.fontSize);
			float lineHeight = Text.LineHeight(settings.fontSize);
			int perLine = charWidth <= 0f ? str.Length : (int)(settings.generationExtents.x / charWidth);
			int lines = Math.Max(1, lineHeight <= 0f ? 1 : (int)(settings.generationExtents.y / lineHeight));
			characterCount = Math.Min(str.Length, Math.Max(0, perLine) * lines);
			return true;
		}
	}
}

namespace UnityEngine.UI
{
	/// <summary>The mesh a graphic builds; nothing is drawn, so it holds nothing.</summary>
	public class VertexHelper
	{
	}

	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		static readonly List<Graphic> dirty = new List<Graphic>();

		static bool hooked;

		protected Color m_Color = Color.white;

		protected Material m_Material;

		public virtual Color color
		{
			get { return m_Color; }
			set
			{
				if (!m_Color.Equals(value))
				{
					m_Color = value;
					SetVerticesDirty();
				}
			}
		}

		public virtual Material material
		{
			// Null until set in this stub, where Unity's getter falls back to the graphic's
			// default material.
			get { return m_Material; }
			set { m_Material = value; }
		}

		public RectTransform rectTransform => transform as RectTransform;

		internal void SetVerticesDirty()
		{
			if (!hooked)
			{
				hooked = true;
				EngineLoop.AfterFrame += RebuildDirty;
			}
			if (!dirty.Contains(this))
			{
				dirty.Add(this);
			}
		}

		/// <summary>
		/// Marks only the vertices dirty in this stub; Unity's SetAllDirty also marks layout and
		/// material dirty.
		/// </summary>
		internal void SetAllDirty()
		{
			SetVerticesDirty();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetAllDirty();
		}

		internal static void RebuildDirty()
		{
			Graphic[] batch = dirty.ToArray();
			dirty.Clear();
			foreach (Graphic g in batch)
			{
				if (g && g.isActiveAndEnabled)
				{
					g.Rebuild();
				}
			}
		}

		internal void Rebuild()
		{
			try
			{
				OnPopulateMesh(new VertexHelper());
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
		}

		public virtual void GraphicUpdateComplete()
		{
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		protected string m_Text = "";

		public int fontSize = 14;

		TextGenerator generator;

		internal static float CharWidth(float fontSize)
		{
			return 0.5f * fontSize;
		}

		internal static float LineHeight(float fontSize)
		{
			return 1.2f * fontSize;
		}

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				value = value ?? "";
				if (m_Text != value)
				{
					m_Text = value;
					SetVerticesDirty();
				}
			}
		}

		public TextGenerator cachedTextGenerator => generator ?? (generator = new TextGenerator());

		/// <summary>The width of the text on one line per line break, by the estimate.</summary>
		public virtual float preferredWidth => (m_Text ?? "").Split('\n').Max(l => l.Length) * CharWidth(fontSize);

		public TextGenerationSettings GetGenerationSettings(Vector2 extents)
		{
			return new TextGenerationSettings { generationExtents = extents, fontSize = fontSize };
		}

		protected override void OnPopulateMesh(VertexHelper toFill)
		{
			cachedTextGenerator.Populate(m_Text, GetGenerationSettings(rectTransform.rect.size));
		}

		protected internal override void OnCloned(Object source)
		{
			generator = null;
		}
	}

	public class Image : MaskableGraphic
	{
		Sprite m_Sprite;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set
			{
				if (m_Sprite != value)
				{
					m_Sprite = value;
					SetAllDirty();
				}
			}
		}
	}

	public class RawImage : MaskableGraphic
	{
		Texture m_Texture;

		public Texture texture
		{
			get { return m_Texture; }
			set
			{
				if (m_Texture != value)
				{
					m_Texture = value;
					SetAllDirty();
				}
			}
		}
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : Events.UnityEvent
		{
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class ScrollRect : UIBehaviour
	{
		/// <summary>
		/// Only stored in this stub; setting Unity's property moves the scroll content.
		/// </summary>
		public float verticalNormalizedPosition;
	}

	public class LayoutElement : UIBehaviour
	{
		public float minHeight = -1f;

		public float preferredWidth = -1f;
	}

	public abstract class LayoutGroup : UIBehaviour
	{
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution = new Vector2(800f, 600f);
	}
}
