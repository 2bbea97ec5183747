// Part of the stand-in for Unity's engine: Bounds, rays, colliders and Physics.Raycast against collider boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
		public Vector3 size { get => extents * 2f; set => extents = value * 0.5f; }
		public Vector3 min { get => center - extents; set => SetMinMax(value, max); }
		public Vector3 max { get => center + extents; set => SetMinMax(min, value); }
		public void SetMinMax(Vector3 min, Vector3 max) { extents = (max - min) * 0.5f; center = min + extents; }
		public bool Contains(Vector3 p)
		{
			Vector3 lo = min, hi = max;
			return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
		}
		public bool Intersects(Bounds b)
		{
			Vector3 lo = min, hi = max, blo = b.min, bhi = b.max;
			return lo.x <= bhi.x && hi.x >= blo.x && lo.y <= bhi.y && hi.y >= blo.y && lo.z <= bhi.z && hi.z >= blo.z;
		}
		public void Encapsulate(Vector3 p) => SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p));
		public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }

		// Slab test; distance along the ray to where it enters the box.
		public bool IntersectRay(Ray ray, out float distance)
		{
			distance = 0f;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			Vector3 lo = min, hi = max;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i];
				if (Math.Abs(d) < 1e-8f) { if (o < lo[i] || o > hi[i]) return false; continue; }
				float t1 = (lo[i] - o) / d, t2 = (hi[i] - o) / d;
				if (t1 > t2) (t1, t2) = (t2, t1);
				tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			if (tmax < 0) return false;
			distance = Math.Max(tmin, 0f);
			return true;
		}
		public override string ToString() => $"Center: {center}, Extents: {extents}";
	}

	public struct Ray
	{
		Vector3 dir;
		public Vector3 origin;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
		public Vector3 direction { get => dir; set => dir = value.normalized; }
		public Vector3 GetPoint(float distance) => origin + dir * distance;
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		internal abstract Bounds LocalBounds { get; }
		// World box around the collider's local box.
		public Bounds bounds
		{
			get
			{
				var lb = LocalBounds;
				Vector3 lo = lb.min, hi = lb.max;
				var b = new Bounds(transform.TransformPoint(lo), Vector3.zero);
				for (int i = 1; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
				return b;
			}
		}
	}

	public sealed class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		internal override Bounds LocalBounds => sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
	}

	public abstract class Collider2D : Behaviour
	{
		public Vector2 offset;
		internal abstract Vector2 LocalSize { get; }
		public Bounds bounds
		{
			get
			{
				// Rotation is ignored: the box is the scaled size centred on the transformed
				// offset. Unity's bounds enclose the rotated box.
				var s = Vector3.Scale(transform.lossyScale, LocalSize);
				return new Bounds(transform.TransformPoint(offset), new Vector3(Math.Abs(s.x), Math.Abs(s.y), 0));
			}
		}
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);
		internal override Vector2 LocalSize => size;
	}

	public static class Physics
	{
		// The nearest enabled collider box on an active object that the ray meets within maxDistance.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default;
			bool found = false;
			foreach (var g in PlayerLoop.AllGameObjects)
			{
				if (!g.activeInHierarchy) continue;
				foreach (var c in g.components)
				{
					if (!(c is Collider col) || c.destroyed || !col.enabled) continue;
					// Only the collider's world axis-aligned box is tested, so a MeshCollider
					// counts as hit anywhere inside that box, whereas Unity tests the mesh's
					// triangles.
					if (!col.bounds.IntersectRay(ray, out float d) || d > maxDistance) continue;
					if (found && d >= hitInfo.distance) continue;
					found = true;
					hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = col };
				}
			}
			return found;
		}
	}
}
