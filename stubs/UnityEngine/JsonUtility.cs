// Stand-in for the Unity engine (UnityEngine.JsonUtility): JSON to fields the engine's way, handed on to Newtonsoft.Json. Not the engine; written from the game's calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			ContractResolver = new FieldResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
			MissingMemberHandling = MissingMemberHandling.Ignore
		};

		/// <summary>Fills public fields and [SerializeField] private ones (no properties); nested classes only when [Serializable]. Bad JSON throws ArgumentException.</summary>
		public static T FromJson<T>(string json)
		{
			if (string.IsNullOrWhiteSpace(json))
			{
				return default(T);
			}
			try
			{
				return JsonConvert.DeserializeObject<T>(json, Settings);
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
		}

		private sealed class FieldResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				List<MemberInfo> members = new List<MemberInfo>();
				for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						bool marked = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
						if (marked && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && Storable(f.FieldType))
						{
							members.Add(f);
						}
					}
				}
				return members;
			}

			private static bool Storable(Type type)
			{
				if (type.IsArray)
				{
					// Nested arrays and lists pass here through recursion, so a jagged array or a
					// List of Lists is filled; Unity's serializer skips such nested containers.
					return type.GetArrayRank() == 1 && Storable(type.GetElementType());
				}
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				{
					return Storable(type.GetGenericArguments()[0]);
				}
				if (type.IsPrimitive || type.IsEnum || type == typeof(string))
				{
					return true;
				}
				return !type.IsAbstract && !type.IsGenericType && type.IsDefined(typeof(SerializableAttribute), false)
					|| type.Namespace == "UnityEngine" && type.IsValueType;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Readable = true;
				property.Writable = true;
				return property;
			}
		}
	}
}
