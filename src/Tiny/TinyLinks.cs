using System.Collections.Generic;
using UnityEngine;
using PRIDALIN.ArenaStars;

/// <summary>
/// The links of a news post, one tappable label each in a grid; bounds is the room they take.
/// </summary>
public class TinyLinks
{
	public Bounds bounds;
	readonly List<GameObject> _links = new List<GameObject>();

	public void Init(UIGrid grid, NewsLinkDef[] links)
	{
		_links.RunFuncOnAll(l => UnityEngine.Object.Destroy(l));
		_links.Clear();
		bounds = new Bounds();
		if (grid == null || links == null)
		{
			return;
		}
		for (int i = 0; i < links.Length; i++)
		{
			NewsLinkDef link = links[i];
			GameObject obj = new GameObject("Link" + i);
			obj.transform.SetParent(grid.transform, false);
			UILabel label = obj.AddComponent<UILabel>();
			label.text = TinyLoc.HasText(link.textToken) ? TinyLoc.GetText(link.textToken) : (link.textToken ?? link.url);
			obj.AddComponent<BoxCollider2D>();
			TinyButton button = obj.AddComponent<TinyButton>();
			string url = link.url;
			button.clickCallback = () => Application.OpenURL(url);
			_links.Add(obj);
		}
		grid.Reposition();
		bounds = NGUIMath.CalculateRelativeWidgetBounds(grid.transform);
	}
}
