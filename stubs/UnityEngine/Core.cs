// Stand-in for the Unity engine (UnityEngine): the object model. GameObjects with components, the Transform
// hierarchy, lookups by name, path, type and tag, Instantiate as a deep copy and Destroy. Not the engine; written
// from the game's calls. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public partial class Object
	{
		static int nextId = 1;

		internal int instanceId = nextId++;

		internal bool destroyed;

		string objectName;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		internal Object ShallowCopy()
		{
			return (Object)MemberwiseClone();
		}

		public int GetInstanceID()
		{
			return instanceId;
		}

		/// <summary>
		/// Uses the short type name. Unity's ToString shows the namespace-qualified one, as in
		/// "name (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return (object)o != null && !o.destroyed;
		}

		public override bool Equals(object other)
		{
			return other is Object o ? this == o : other == null && destroyed;
		}

		public override int GetHashCode()
		{
			return instanceId;
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!obj)
			{
				return;
			}
			EngineLoop.ScheduleDestroy(obj, t);
		}

		internal virtual void DestroyNow()
		{
			destroyed = true;
		}

		/// <summary>
		/// Marks the root of whatever object is passed. Unity honours DontDestroyOnLoad only for
		/// root GameObjects and components on them; for a child it logs a warning and does nothing.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
			{
				go.transform.root.gameObject.persistent = true;
			}
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Clone(original, null, false);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Clone(original, parent, false);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return Instantiate(original, position, rotation, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			T clone = (T)Cloner.Clone(original, parent, false, true);
			Transform t = clone is GameObject g ? g.transform : (clone as Component).transform;
			t.position = position;
			t.rotation = rotation;
			Cloner.Wake(t.gameObject);
			return clone;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			return FindObjectsOfType(type).FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in GameObject.All.ToArray())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
				}
				foreach (Component c in go.components)
				{
					if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled))
					{
						found.Add(c);
					}
				}
			}
			return found.ToArray();
		}
	}

	public partial class GameObject : Object
	{
		internal static readonly List<GameObject> All = new List<GameObject>();

		internal readonly List<Component> components = new List<Component>();

		internal bool persistent;

		internal bool isAsset;

		bool active = true;

		Transform ownTransform;

		/// <summary>
		/// Any string is accepted as a tag in this stub. Unity throws when the tag is not defined
		/// in the project's tag list.
		/// </summary>
		public string tag = "Untagged";

		/// <summary>
		/// Any int is stored here. Unity accepts only layers 0 to 31 and logs an error otherwise.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, new Type[0])
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			bool rect = components.Contains(typeof(RectTransform));
			ownTransform = rect ? new RectTransform() : new Transform();
			ownTransform.Attach(this);
			this.components.Add(ownTransform);
			All.Add(this);
			foreach (Type t in components)
			{
				if (t != typeof(RectTransform) && t != typeof(Transform))
				{
					AddComponent(t);
				}
			}
		}

		internal GameObject(string name, Transform transform)
		{
			this.name = name;
			ownTransform = transform;
			ownTransform.Attach(this);
			components.Add(ownTransform);
			All.Add(this);
		}

		public Transform transform => ownTransform;

		public bool activeSelf => active;

		public bool activeInHierarchy => !destroyed && active && !isAsset && (ownTransform.parent == null || ownTransform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (active == value)
			{
				return;
			}
			bool was = activeInHierarchy;
			active = value;
			bool now = activeInHierarchy;
			if (!was && now)
			{
				Lifecycle.Activate(this);
			}
			else if (was && !now)
			{
				Lifecycle.Deactivate(this);
			}
		}

		internal void SetActiveQuiet(bool value)
		{
			active = value;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform) && !(ownTransform is RectTransform))
			{
				RectTransform rt = new RectTransform();
				rt.CopyFrom(ownTransform);
				components[components.IndexOf(ownTransform)] = rt;
				ownTransform = rt;
				rt.Attach(this);
				return rt;
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.Attach(this);
			components.Add(c);
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type needed in req.Types)
				{
					if (needed != null && GetComponent(needed) == null)
					{
						AddComponent(needed);
					}
				}
			}
			if (activeInHierarchy)
			{
				Lifecycle.Awaken(c);
			}
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			GetComponentsInChildren(includeInactive, list);
			return list.ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			result.Clear();
			foreach (GameObject g in WalkFromSelf(includeInactive))
			{
				foreach (Component c in g.components)
				{
					if (!c.destroyed && c is T t)
					{
						result.Add(t);
					}
				}
			}
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = ownTransform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null)
				{
					return c;
				}
			}
			return default(T);
		}

		/// <summary>
		/// The object the search is made on always takes part, active or not (a pooled copy just set
		/// inactive still yields its parts); below it, inactive objects are left out unless asked for.
		/// </summary>
		IEnumerable<GameObject> WalkFromSelf(bool includeInactive)
		{
			yield return this;
			foreach (Transform child in ownTransform.children.ToArray())
			{
				foreach (GameObject g in child.gameObject.WalkSelfActive(includeInactive))
				{
					yield return g;
				}
			}
		}

		IEnumerable<GameObject> WalkSelfActive(bool includeInactive)
		{
			if (!includeInactive && !active)
			{
				yield break;
			}
			yield return this;
			foreach (Transform child in ownTransform.children.ToArray())
			{
				foreach (GameObject g in child.gameObject.WalkSelfActive(includeInactive))
				{
					yield return g;
				}
			}
		}

		internal IEnumerable<GameObject> Walk(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy && !isAsset)
			{
				yield break;
			}
			if (!includeInactive && !active)
			{
				yield break;
			}
			yield return this;
			foreach (Transform child in ownTransform.children.ToArray())
			{
				foreach (GameObject g in child.gameObject.Walk(includeInactive))
				{
					yield return g;
				}
			}
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split('/');
				foreach (GameObject root in All.ToArray())
				{
					if (root.ownTransform.parent == null && root.name == parts[0] && root.activeInHierarchy)
					{
						Transform t = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts.Skip(1)));
						if (t != null && t.gameObject.activeInHierarchy)
						{
							return t.gameObject;
						}
					}
				}
				return null;
			}
			return All.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		/// <summary>
		/// A tag that is not defined gives an empty array in this stub. Unity throws for it.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return All.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}

		internal override void DestroyNow()
		{
			if (destroyed)
			{
				return;
			}
			foreach (Transform child in ownTransform.children.ToArray())
			{
				child.gameObject.DestroyNow();
			}
			if (activeInHierarchy)
			{
				Lifecycle.Deactivate(this);
			}
			foreach (Component c in components.ToArray())
			{
				Lifecycle.Destroyed(c);
				c.destroyed = true;
			}
			ownTransform.SetParent(null, false);
			destroyed = true;
			All.Remove(this);
		}
	}

	public partial class Component : Object
	{
		GameObject owner;

		internal void Attach(GameObject go)
		{
			owner = go;
		}

		public GameObject gameObject => owner;

		public Transform transform => owner?.transform;

		public override string name
		{
			get { return owner?.name; }
			set { if (owner != null) owner.name = value; }
		}

		public string tag
		{
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		/// <summary>
		/// A plain string comparison in this stub. Unity logs an error when the tag is not defined.
		/// </summary>
		public bool CompareTag(string tag)
		{
			return owner.tag == tag;
		}

		public T GetComponent<T>()
		{
			return owner.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return owner.GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return owner.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return owner.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return owner.GetComponentsInChildren<T>(includeInactive);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			owner.GetComponentsInChildren(includeInactive, result);
		}

		public T GetComponentInParent<T>()
		{
			return owner.GetComponentInParent<T>();
		}

		internal override void DestroyNow()
		{
			if (destroyed)
			{
				return;
			}
			if (this is Transform)
			{
				owner.DestroyNow();
				return;
			}
			if (this is Behaviour b && b.enabled && owner.activeInHierarchy)
			{
				Lifecycle.Disabled(this);
			}
			Lifecycle.Destroyed(this);
			destroyed = true;
			owner.components.Remove(this);
		}

		/// <summary>Called on a copy made by Instantiate, after its fields were copied from the source.</summary>
		protected internal virtual void OnCloned(Object source)
		{
		}
	}

	public partial class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
				{
					return;
				}
				isEnabled = value;
				if (gameObject != null && gameObject.activeInHierarchy && !destroyed)
				{
					if (value)
					{
						Lifecycle.Enabled(this);
					}
					else
					{
						Lifecycle.Disabled(this);
					}
				}
			}
		}

		internal void SetEnabledQuiet(bool value)
		{
			isEnabled = value;
		}

		public bool isActiveAndEnabled => isEnabled && !destroyed && gameObject != null && gameObject.activeInHierarchy;
	}

	public partial class Renderer : Component
	{
		public bool enabled = true;
	}

	public partial class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();

		Transform parentTransform;

		public Vector3 localPosition;

		public Quaternion localRotation = Quaternion.identity;

		public Vector3 localScale = Vector3.one;

		internal void CopyFrom(Transform other)
		{
			localPosition = other.localPosition;
			localRotation = other.localRotation;
			localScale = other.localScale;
			parentTransform = other.parentTransform;
			if (parentTransform != null)
			{
				parentTransform.children[parentTransform.children.IndexOf(other)] = this;
			}
			children.AddRange(other.children);
			foreach (Transform c in children)
			{
				c.parentTransform = this;
			}
			other.children.Clear();
		}

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public Transform root => parentTransform == null ? this : parentTransform.root;

		public int childCount => children.Count;

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentTransform)
			{
				return;
			}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			parentTransform?.children.Remove(this);
			parentTransform = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			if (gameObject.destroyed)
			{
				return;
			}
			bool nowActive = gameObject.activeInHierarchy;
			if (!wasActive && nowActive)
			{
				Lifecycle.Activate(gameObject);
			}
			else if (wasActive && !nowActive)
			{
				Lifecycle.Deactivate(gameObject);
			}
		}

		static float Div(float a, float b)
		{
			return b == 0f ? a : a / b;
		}

		public Transform Find(string path)
		{
			Transform current = this;
			foreach (string part in path.Split('/'))
			{
				current = current.children.FirstOrDefault(c => c.gameObject.name == part);
				if (current == null)
				{
					return null;
				}
			}
			return current;
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		public Vector3 lossyScale
		{
			get
			{
				Vector3 s = parentTransform == null ? Vector3.one : parentTransform.lossyScale;
				return new Vector3(s.x * localScale.x, s.y * localScale.y, s.z * localScale.z);
			}
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Vector3 forward => rotation * Vector3.forward;

		public Vector3 up => rotation * Vector3.up;

		public Vector3 right => rotation * Vector3.right;

		public Matrix4x4 localToWorldMatrix => parentTransform == null ? Matrix4x4.TRS(localPosition, localRotation, localScale) : parentTransform.localToWorldMatrix * Matrix4x4.TRS(localPosition, localRotation, localScale);

		public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			return position + rotation * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			Vector3 l = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(Div(l.x, s.x), Div(l.y, s.y), Div(l.z, s.z));
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 dir = worldPosition - position;
			if (dir != Vector3.zero)
			{
				rotation = Quaternion.LookRotation(dir);
			}
		}

		public void Rotate(Vector3 axis, float angle)
		{
			Vector3 a = axis / axis.magnitude;
			float h = angle * 0.5f * (float)Math.PI / 180f;
			float sin = (float)Math.Sin(h);
			localRotation = localRotation * new Quaternion(a.x * sin, a.y * sin, a.z * sin, (float)Math.Cos(h));
		}
	}

	/// <summary>A UI transform. The anchored position is the local position; the rect is sizeDelta around the pivot.</summary>
	public partial class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100f, 100f);

		public Vector2 pivot = new Vector2(0.5f, 0.5f);

		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Vector3 anchoredPosition3D
		{
			get { return localPosition; }
			set { localPosition = value; }
		}

		public enum Axis
		{
			Horizontal,
			Vertical
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
		}

		public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
	}
}
