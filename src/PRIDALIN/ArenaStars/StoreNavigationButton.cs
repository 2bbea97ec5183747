using System;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// One tab of the store. A tap reports its tab; the selected tab shows its highlight and a
	/// bright icon and label, the others are dimmed.
	/// </summary>
	public class StoreNavigationButton
	{
		public TinyButton button;
		public UISprite selectedSprite;
		public UISprite icon;
		public UILabel label;
		public UILiveEffect liveEffect;
		public SelectedStoreTab type;
		public bool selected;


		public StoreNavigationButton(TinyButton button, UISprite selectedSprite, UISprite icon, UILabel label, UILiveEffect liveEffect, SelectedStoreTab type, string labelToken, Action<SelectedStoreTab> onClick)
		{
			this.button = button;
			this.selectedSprite = selectedSprite;
			this.icon = icon;
			this.label = label;
			this.liveEffect = liveEffect;
			this.type = type;
			label.localizer = () => TinyLoc.GetText(labelToken);
			button.clickCallback = () => onClick.SafeInvoke(this.type);
			Select(false);
		}

		public void Select(bool select)
		{
			selected = select;
			selectedSprite.transform.SetActive(select);
			icon.color = select ? Color.white : Colors.DISABLED_COLOR;
			label.color = select ? Color.white : Colors.DISABLED_COLOR;
		}
	}
}
