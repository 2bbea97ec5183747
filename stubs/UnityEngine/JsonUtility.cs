// Part of the stand-in for Unity's engine: JsonUtility over Newtonsoft.Json, with Unity's field rules.
#pragma warning disable SYSLIB0050 // Unity's rules read the [Serializable] and [NonSerialized] flags.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		// Fields only: public, or non-public with [SerializeField]; not [NonSerialized], static or readonly;
		// of a type Unity serializes. Base-class fields come first.
		sealed class UnityFieldsResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var chain = new List<Type>();
				for (var t = objectType; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
				var members = new List<MemberInfo>();
				foreach (var t in chain)
					foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					{
						if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
						if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
						// Fields that hold a UnityEngine.Object are left out here, whereas Unity's
						// JsonUtility writes them as instance IDs.
						if (typeof(Object).IsAssignableFrom(f.FieldType) || !Serializes(f.FieldType)) continue;
						members.Add(f);
					}
				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var p = base.CreateProperty(member, memberSerialization);
				p.Readable = p.Writable = true;
				return p;
			}

			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				var c = base.CreateObjectContract(objectType);
				if (!objectType.IsValueType && objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
					c.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
				else if (!objectType.IsValueType)
					c.DefaultCreator = () => Activator.CreateInstance(objectType, true);
				return c;
			}

			static bool Serializes(Type t)
			{
				if (typeof(Delegate).IsAssignableFrom(t)) return false;
				if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
				if (t.IsArray) return t.GetArrayRank() == 1 && Serializes(t.GetElementType());
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializes(t.GetGenericArguments()[0]);
				if (t.Assembly == typeof(object).Assembly) return false;
				return (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && !t.IsInterface;
			}
		}

		/// <summary>
		/// Null fields are written as JSON null here, whereas Unity's JsonUtility writes a null
		/// string as an empty string and a null serializable class as an object of default values.
		/// </summary>
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new UnityFieldsResolver(),
			DateParseHandling = DateParseHandling.None,
			MissingMemberHandling = MissingMemberHandling.Ignore,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			NullValueHandling = NullValueHandling.Include,
		};

		public static string ToJson(object obj) => ToJson(obj, false);
		/// <summary>
		/// Newtonsoft serializes any value, so a top-level array or primitive yields JSON here,
		/// whereas Unity's JsonUtility handles only classes and structs at the top level.
		/// </summary>
		public static string ToJson(object obj, bool prettyPrint) =>
			obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrWhiteSpace(json)) return null;
			try { return JsonConvert.DeserializeObject(json, type, settings); }
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
		}
	}
}
