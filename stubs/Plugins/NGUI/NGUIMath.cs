// Stand-in for NGUI's NGUIMath: widget bounds and moving points between spaces.
using UnityEngine;

public static class NGUIMath
{
	/// <summary>A point given in <paramref name="from"/>'s local space (null: world), in <paramref name="to"/>'s local space (null: world).</summary>
	internal static Vector3 ToSpace(Transform to, Transform from, Vector3 p)
	{
		Vector3 world = from != null ? from.TransformPoint(p) : p;
		return to != null ? to.InverseTransformPoint(world) : world;
	}

	/// <summary>The box around every active widget under <paramref name="root"/> (itself included), in root's local space.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform root)
	{
		return CalculateRelativeWidgetBounds(root, root);
	}

	/// <summary>The box around every active widget under <paramref name="content"/>, in <paramref name="relativeTo"/>'s local space; empty at the origin when there is none.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		bool any = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled || !w.gameObject.activeInHierarchy)
				continue;
			float hw = w.width * 0.5f, hh = w.height * 0.5f;
			for (int c = 0; c < 4; c++)
			{
				var corner = new Vector3(c < 2 ? -hw : hw, (c & 1) == 0 ? -hh : hh, 0f);
				Vector3 p = ToSpace(relativeTo, w.transform, corner);
				min = any ? Vector3.Min(min, p) : p;
				max = any ? Vector3.Max(max, p) : p;
				any = true;
			}
		}
		var b = new Bounds((min + max) * 0.5f, max - min);
		return b;
	}

	/// <summary>Where a world point seen by <paramref name="worldCam"/> appears in the world of <paramref name="uiCam"/>.</summary>
	public static Vector3 WorldToLocalPoint(Vector3 worldPos, Camera worldCam, Camera uiCam)
	{
		Vector3 viewport = worldCam.WorldToViewportPoint(worldPos);
		Vector3 p = uiCam.ViewportToWorldPoint(viewport);
		p.z = 0f;
		return p;
	}
}
