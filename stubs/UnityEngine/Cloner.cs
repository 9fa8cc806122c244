// Stand-in for the Unity engine (UnityEngine): Instantiate. A copy of a GameObject hierarchy with its components;
// the scripts' serialized fields are copied, and references to objects inside the copied hierarchy point to their
// copies. Not the engine; written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Type[] engineTypes = { typeof(Object), typeof(GameObject), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

		internal static Object Clone(Object original, Transform parent, bool worldSpace, bool deferWake = false)
		{
			GameObject root = original as GameObject ?? (original as Component)?.gameObject;
			if (root == null)
			{
				// Anything that is neither a GameObject nor a Component gets a memberwise copy, so
				// its reference-type fields stay shared with the original. Unity gives the copy
				// its own serialized data.
				Object copy = original.ShallowCopy();
				copy.instanceId = new Object().instanceId;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneTree(root, map);
			clone.name = root.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in map.ToArray())
			{
				if (pair.Key is Component src)
				{
					CopyFields(src, pair.Value, map);
				}
			}
			foreach (KeyValuePair<object, object> pair in map.ToArray())
			{
				if (pair.Key is Component src)
				{
					((Component)pair.Value).OnCloned(src);
				}
			}
			if (parent != null)
			{
				Vector3 pos = root.transform.position;
				Quaternion rot = root.transform.rotation;
				clone.transform.AttachQuiet(parent);
				if (worldSpace)
				{
					clone.transform.position = pos;
					clone.transform.rotation = rot;
				}
			}
			if (!deferWake)
			{
				Wake(clone);
			}
			return (Object)map[original];
		}

		internal static void Wake(GameObject clone)
		{
			if (clone.activeInHierarchy)
			{
				Lifecycle.Activate(clone);
			}
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			Transform t = (Transform)Activator.CreateInstance(src.transform.GetType(), true);
			GameObject go = new GameObject(src.name, t);
			go.tag = src.tag;
			go.layer = src.layer;
			go.SetActiveQuiet(src.activeSelf);
			map[src] = go;
			map[src.transform] = t;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed)
				{
					continue;
				}
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(go);
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.children)
			{
				CloneTree(child.gameObject, map).transform.AttachQuiet(t);
			}
			return go;
		}

		static bool IsStandIn(Type t)
		{
			return t.Assembly == typeof(Object).Assembly;
		}

		static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != null && !engineTypes.Contains(t) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (IsStandIn(t))
					{
						if (t == typeof(Transform) && f.FieldType != typeof(Vector3) && f.FieldType != typeof(Quaternion))
						{
							continue;
						}
						yield return f;
					}
					else if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
					{
						yield return f;
					}
				}
			}
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in Fields(src.GetType()))
			{
				f.SetValue(dst, Copy(f.GetValue(src), map));
			}
			if (src is Behaviour b)
			{
				((Behaviour)dst).SetEnabledQuiet(b.enabled);
			}
		}

		static object Copy(object value, Dictionary<object, object> map)
		{
			if (value == null || value is string || value.GetType().IsValueType || value is Delegate)
			{
				return value;
			}
			if (map.TryGetValue(value, out object mapped))
			{
				return mapped;
			}
			if (value is Object)
			{
				return value;
			}
			Type type = value.GetType();
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				map[value] = copy;
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(Copy(array.GetValue(i), map), i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				map[value] = copy;
				foreach (object item in (IList)value)
				{
					copy.Add(Copy(item, map));
				}
				return copy;
			}
			// A plain serializable object that is referenced twice stays shared in the copy,
			// because the map returns the first copy made. Unity's serializer, without
			// SerializeReference, gives each field its own separate copy.
			if (type.IsSerializable && type.Namespace?.StartsWith("System") != true)
			{
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				map[value] = copy;
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						f.SetValue(copy, Copy(f.GetValue(value), map));
					}
				}
				return copy;
			}
			return value;
		}
	}

	public partial class Transform
	{
		/// <summary>Sets the parent link without moving or waking anything (used while copying).</summary>
		internal void AttachQuiet(Transform p)
		{
			parentTransform?.children.Remove(this);
			parentTransform = p;
			p?.children.Add(this);
		}
	}
}
