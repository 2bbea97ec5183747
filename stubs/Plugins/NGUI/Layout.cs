// Stand-in for NGUI's UIGrid, UICenterOnChild and UIWrapContent: laying out and centring the children of a list.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Lays its children out in cells, in sibling order, row by row (or column by column).</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>Cells per row (or per column when vertical); 0 puts them all on one line.</summary>
	public int maxPerLine;
	/// <summary>Whether inactive children are left out and take no cell.</summary>
	public bool hideInactive = true;

	/// <summary>Lays the children out once, then turns itself off; turning it on again lays them out on the next frame.</summary>
	protected virtual void Start()
	{
		Reposition();
		enabled = false;
	}

	protected virtual void Update()
	{
		Reposition();
		enabled = false;
	}

	/// <summary>Puts each child at its cell: the first at the grid's origin, the next one cell right (or down), wrapping after maxPerLine.</summary>
	public virtual void Reposition()
	{
		List<Transform> children = ChildList();
		for (int i = 0; i < children.Count; i++)
		{
			float along = maxPerLine > 0 ? i % maxPerLine : i;
			float across = maxPerLine > 0 ? i / maxPerLine : 0;
			Transform child = children[i];
			child.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * along, -cellHeight * across, child.localPosition.z)
				: new Vector3(cellWidth * across, -cellHeight * along, child.localPosition.z);
		}
	}

	List<Transform> ChildList()
	{
		var list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf)
				list.Add(t);
		}
		return list;
	}
}

/// <summary>Springs the scroll view above it so that a chosen child sits at the middle of the clip region.</summary>
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	/// <summary>Spring strength of the move; a very large one arrives on the next frame.</summary>
	public float springStrength = 8f;
	/// <summary>How far past the centred child a drag must go before a release moves on to its neighbour; 0 just picks the nearest child.</summary>
	public float nextPageThreshold;
	public OnCenterCallback onCenter;
	public SpringPanel.OnFinished onFinished;

	GameObject mCenteredObject;

	public GameObject centeredObject => mCenteredObject;

	/// <summary>Starts moving the list so <paramref name="target"/> comes to the middle; onCenter hears of it now, onFinished when it arrives (at once when there is no scroll view above to move).</summary>
	public virtual void CenterOn(Transform target)
	{
		mCenteredObject = target != null ? target.gameObject : null;
		UIScrollView sv = GetComponentInParent<UIScrollView>();
		UIPanel panel = sv != null ? sv.panel : null;
		SpringPanel spring = null;
		if (target != null && panel != null)
		{
			Vector3 offset = PanelOffset(panel, target);
			offset = sv.movement == UIScrollView.Movement.Horizontal ? new Vector3(offset.x, 0f, 0f) : new Vector3(0f, offset.y, 0f);
			spring = SpringPanel.Begin(panel.gameObject, panel.transform.localPosition - offset, springStrength);
			spring.onFinished = onFinished;
		}
		onCenter?.Invoke(mCenteredObject);
		if (spring == null && target != null)
			onFinished?.Invoke();
	}

	// Where the target stands from the middle of the clip region, in the panel's space.
	static Vector3 PanelOffset(UIPanel panel, Transform target)
	{
		Vector3 p = NGUIMath.ToSpace(panel.transform, target.parent, target.localPosition);
		Vector2 c = panel.clipCenter;
		return new Vector3(p.x - c.x, p.y - c.y, 0f);
	}

	/// <summary>Centres on the active child nearest the middle; past nextPageThreshold from the centred child, on its neighbour that way.</summary>
	public void Recenter()
	{
		UIScrollView sv = GetComponentInParent<UIScrollView>();
		if (sv == null || sv.panel == null)
			return;
		bool horizontal = sv.movement == UIScrollView.Movement.Horizontal;
		var children = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
			if (transform.GetChild(i).gameObject.activeInHierarchy)
				children.Add(transform.GetChild(i));
		if (children.Count == 0)
			return;
		int nearest = 0, current = -1;
		float best = float.MaxValue;
		for (int i = 0; i < children.Count; i++)
		{
			Vector3 o = PanelOffset(sv.panel, children[i]);
			float d = Mathf.Abs(horizontal ? o.x : o.y);
			if (d < best)
			{
				best = d;
				nearest = i;
			}
			if (mCenteredObject == children[i].gameObject)
				current = i;
		}
		if (nextPageThreshold > 0f && current >= 0)
		{
			Vector3 o = PanelOffset(sv.panel, children[current]);
			float moved = horizontal ? -o.x : o.y;
			if (moved > nextPageThreshold)
				nearest = Mathf.Min(current + 1, children.Count - 1);
			else if (moved < -nextPageThreshold)
				nearest = Mathf.Max(current - 1, 0);
			else
				nearest = current;
		}
		CenterOn(children[nearest]);
	}
}

/// <summary>Keeps a short row of children standing in for an endless list: ones that scroll out past one end are moved round to the other.</summary>
public class UIWrapContent : MonoBehaviour
{
	/// <summary>Space taken by each child along the scroll axis.</summary>
	public int itemSize = 100;

	List<Transform> mChildren = new List<Transform>();

	bool Horizontal
	{
		get
		{
			UIScrollView sv = GetComponentInParent<UIScrollView>();
			return sv == null || sv.movement == UIScrollView.Movement.Horizontal;
		}
	}

	/// <summary>Orders the active children by where they stand along the scroll axis and spaces them itemSize apart from the origin.</summary>
	public void SortNow()
	{
		bool horizontal = Horizontal;
		mChildren.Clear();
		for (int i = 0; i < transform.childCount; i++)
			if (transform.GetChild(i).gameObject.activeSelf)
				mChildren.Add(transform.GetChild(i));
		mChildren.Sort((a, b) => horizontal ? a.localPosition.x.CompareTo(b.localPosition.x) : b.localPosition.y.CompareTo(a.localPosition.y));
		for (int i = 0; i < mChildren.Count; i++)
		{
			Vector3 p = mChildren[i].localPosition;
			mChildren[i].localPosition = horizontal ? new Vector3(i * itemSize, 0f, p.z) : new Vector3(0f, -i * itemSize, p.z);
		}
	}

	/// <summary>Moves each child more than half the row's length from the clip region's middle round to the other end of the row.</summary>
	public void WrapContent()
	{
		UIScrollView sv = GetComponentInParent<UIScrollView>();
		UIPanel panel = sv != null ? sv.panel : null;
		if (panel == null || mChildren.Count == 0)
			return;
		bool horizontal = Horizontal;
		Vector2 c = panel.clipCenter;
		Vector3 mid = NGUIMath.ToSpace(transform, panel.transform, new Vector3(c.x, c.y, 0f));
		float length = itemSize * mChildren.Count;
		foreach (Transform t in mChildren)
		{
			Vector3 p = t.localPosition;
			float d = horizontal ? p.x - mid.x : p.y - mid.y;
			float move = d > length * 0.5f ? -length : d < -length * 0.5f ? length : 0f;
			if (move != 0f)
				t.localPosition = horizontal ? new Vector3(p.x + move, p.y, p.z) : new Vector3(p.x, p.y + move, p.z);
		}
	}
}
