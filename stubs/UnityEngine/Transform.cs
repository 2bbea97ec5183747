// Part of the stand-in for Unity's engine: Transform (hierarchy and local/world pose).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform parentRef;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();
		[NonSerialized] Vector3 localPos;
		[NonSerialized] Quaternion localRot = Quaternion.identity;
		[NonSerialized] Vector3 localScl = Vector3.one;

		internal Transform() { }

		internal void CopyPoseFrom(Transform o) { localPos = o.localPos; localRot = o.localRot; localScl = o.localScl; }

		public Transform parent { get => parentRef; set => SetParent(value, true); }
		public Transform root { get { var t = this; while (t.parentRef != null) t = t.parentRef; return t; } }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentRef) return;
			for (var t = p; t != null; t = t.parentRef)
				if (t == this) { Debug.LogError("SetParent: the new parent is a child of this transform"); return; }
			var g = gameObjectRef;
			bool wasActive = g.activeInHierarchy;
			Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
			if (parentRef != null) parentRef.children.Remove(this);
			else PlayerLoop.RemoveRoot(g);
			// No OnTransformParentChanged or OnTransformChildrenChanged message is sent here,
			// unlike Unity, which sends them when a transform changes parent.
			parentRef = p;
			if (p != null) p.children.Add(this);
			else if (!g.isAsset) PlayerLoop.AddRoot(g);
			if (worldPositionStays)
			{
				localPos = p != null ? p.InverseTransformPoint(wp) : wp;
				localRot = p != null ? Quaternion.Inverse(p.rotation) * wr : wr;
				if (p != null) { var ps = p.lossyScale; localScl = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z)); }
				else localScl = ws;
			}
			bool nowActive = g.activeInHierarchy;
			if (!g.isAsset && !g.destroyed && wasActive != nowActive)
			{
				if (nowActive) PlayerLoop.Activate(g); else PlayerLoop.Deactivate(g);
			}
		}
		static float Div(float a, float b) => b == 0 ? 0 : a / b;

		public void SetSiblingIndex(int index)
		{
			if (parentRef == null) { PlayerLoop.SetRootIndex(gameObjectRef, index); return; }
			var list = parentRef.children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
		// Finds a child by name, or by a path of names separated by '/'.
		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
			{
				Transform found = null;
				foreach (var c in t.children) if (c.gameObjectRef.name == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}

		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		internal IEnumerable<Transform> AllBelow()
		{
			yield return this;
			foreach (var c in children.ToArray())
				foreach (var d in c.AllBelow()) yield return d;
		}

		public Vector3 localPosition { get => localPos; set => localPos = value; }
		public Quaternion localRotation { get => localRot; set => localRot = Quaternion.Normalize(value); }
		public Vector3 localScale { get => localScl; set => localScl = value; }
		public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }

		public Vector3 position
		{
			get => parentRef != null ? parentRef.TransformPoint(localPos) : localPos;
			set => localPos = parentRef != null ? parentRef.InverseTransformPoint(value) : value;
		}
		public Quaternion rotation
		{
			get => parentRef != null ? parentRef.rotation * localRot : localRot;
			set => localRot = parentRef != null ? Quaternion.Normalize(Quaternion.Inverse(parentRef.rotation) * value) : Quaternion.Normalize(value);
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => parentRef != null ? Vector3.Scale(parentRef.lossyScale, localScl) : localScl;

		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value, Vector3.up); }

		public Vector3 TransformPoint(Vector3 p)
		{
			var local = localPos + localRot * Vector3.Scale(localScl, p);
			return parentRef != null ? parentRef.TransformPoint(local) : local;
		}
		public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
		public Vector3 InverseTransformPoint(Vector3 w)
		{
			var p = parentRef != null ? parentRef.InverseTransformPoint(w) : w;
			p = Quaternion.Inverse(localRot) * (p - localPos);
			return new Vector3(Div(p.x, localScl.x), Div(p.y, localScl.y), Div(p.z, localScl.z));
		}
		// About the transform's own axes.
		public void Rotate(Vector3 eulers) => localRotation = localRot * Quaternion.Euler(eulers);
		public void Rotate(Vector3 axis, float angle) => localRotation = localRot * Quaternion.AngleAxis(angle, axis);
		public void LookAt(Vector3 worldPosition)
		{
			var d = worldPosition - position;
			if (d.sqrMagnitude > 0) rotation = Quaternion.LookRotation(d, Vector3.up);
		}
	}
}

namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		internal RectTransform() { }
	}
}
