// Part of the stand-in for Unity's engine: Instantiate's deep copy, copying fields as Unity copies serialized ones.
#pragma warning disable SYSLIB0050 // Unity's rules read the [Serializable] and [NonSerialized] flags.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	static class Cloner
	{
		internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObjectRef;
			if (srcRoot == null) return original.CloneAsset();

			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy;
			PlayerLoop.buildingAssets++;
			try
			{
				copy = CopyTree(srcRoot, map);
				foreach (var pair in map)
					if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
			}
			finally { PlayerLoop.buildingAssets--; }
			copy.name = srcRoot.name + "(Clone)";

			foreach (var t in copy.transformRef.AllBelow()) t.gameObjectRef.isAsset = false;
			var ct = copy.transformRef;
			if (parent != null)
			{
				ct.parentRef = parent;
				parent.children.Add(ct);
				if (parent.gameObjectRef.isAsset) foreach (var t in ct.AllBelow()) t.gameObjectRef.isAsset = true;
			}
			else PlayerLoop.AddRoot(copy);
			if (position.HasValue) { ct.position = position.Value; ct.rotation = rotation.Value; }
			else if (parent != null && worldSpace)
			{
				ct.position = srcRoot.transformRef.position;
				ct.rotation = srcRoot.transformRef.rotation;
			}
			if (!copy.isAsset && copy.activeInHierarchy) PlayerLoop.Activate(copy);
			return original is GameObject ? copy : map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			var g = new GameObject(src.name) { tag = src.tag };
			if (!src.activeSelf) g.SetActive(false);
			map[src] = g;
			var st = src.transformRef;
			if (st.GetType() != typeof(Transform)) g.AddComponent(st.GetType());
			var gt = g.transformRef;
			gt.CopyPoseFrom(st);
			map[st] = gt;
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var nc = PlayerLoop.CreateComponent(c.GetType());
				g.Attach(nc);
				if (c is Behaviour b) ((Behaviour)nc).enabledFlag = b.enabledFlag;
				map[c] = nc;
			}
			foreach (var ch in st.children)
			{
				var cg = CopyTree(ch.gameObjectRef, map);
				cg.transformRef.parentRef = gt;
				gt.children.Add(cg.transformRef);
			}
			return g;
		}

		// Stand-in component types keep their state in plain fields and properties: all of it is copied.
		static bool IsStandIn(Type t) => t.Assembly == typeof(Object).Assembly || t.Assembly.GetName().Name == "Plugins";

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			for (var t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != null; t = t.BaseType)
				CopyDeclared(t, src, dst, map, IsStandIn(t), 0);
		}

		static void CopyDeclared(Type t, object src, object dst, Dictionary<Object, Object> map, bool all, int depth)
		{
			foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
				if (!all && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
				if (!Serializable(f.FieldType, all)) continue;
				f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, map, all, depth));
			}
		}

		static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

		static bool Serializable(Type t, bool all)
		{
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType(), all);
			if (IsList(t)) return Serializable(t.GetGenericArguments()[0], all);
			if (t.Assembly == typeof(object).Assembly) return false;
			if (t.IsValueType) return (t.Attributes & TypeAttributes.Serializable) != 0 || all;
			return (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && !t.IsInterface;
		}

		static object Copy(object v, Type declared, Dictionary<Object, Object> map, bool all, int depth)
		{
			switch (v)
			{
				case null: return null;
				case string _: return v;
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
			}
			// Nested objects are rebuilt as their runtime type from v.GetType(), so a subclass
			// instance held in a base-typed field stays a subclass in the copy. Unity's own
			// serializer, outside [SerializeReference], writes such a field by its declared type
			// and so drops the subclass part.
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum) return v;
			if (t.IsArray)
			{
				var a = (Array)v;
				var et = t.GetElementType();
				var na = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), et, map, all, depth + 1), i);
				return na;
			}
			if (IsList(t))
			{
				var et = t.GetGenericArguments()[0];
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) nl.Add(Copy(e, et, map, all, depth + 1));
				return nl;
			}
			if (depth > 10 || !Serializable(t, all)) return t.IsValueType ? v : null;
			object copy = t.IsValueType ? v : RuntimeHelpers.GetUninitializedObject(t);
			if (!t.IsValueType)
			{
				var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (ctor != null) copy = ctor.Invoke(null);
			}
			for (var k = t; k != null && k != typeof(object) && k != typeof(ValueType); k = k.BaseType)
				CopyDeclared(k, v, copy, map, all || IsStandIn(k), depth + 1);
			return copy;
		}
	}
}
