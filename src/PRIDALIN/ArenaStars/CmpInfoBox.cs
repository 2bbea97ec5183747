/*
 * Runs the home screen carousel of information pages. SetContentForHome rebuilds the pages from
 * the player's live offers, the news items in their display window and one help page kept across
 * rebuilds, adds page dots when there is more than one page, and centers on the first page one
 * frame later. Tick forwards to each information card and counts down the auto-advance timer. The
 * timer resets while dragging and pauses while a popup shows. OnCentering, set as the center
 * callback, maps the centered object back to its index, so currentIndex and the dots follow both
 * auto and manual scrolling.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIDALIN.ArenaStars {
	public class CmpInfoBox : TinyCmp {
		private const string CMP_NAME = "CmpInfoBox";
		private static GameObject prefab = null;
		[NonSerialized] public bool instafound = false;
		[NonSerialized] public TinyCenterOnChild ScrollView_TinyCenterOnChild = null;
		[NonSerialized] public TinyCmpGrid ScrollView_TinyCmpGrid = null;
		[NonSerialized] public Transform CmpInfoBox_Transform = null;
		[NonSerialized] public Transform ScrollView_Transform = null;
		[NonSerialized] public Transform PageSelectionGrid_Transform = null;
		[NonSerialized] public UIGrid PageSelectionGrid_UIGrid = null;
		[NonSerialized] public UIPanel ScrollView_UIPanel = null;
		[NonSerialized] public UIScrollView ScrollView_UIScrollView = null;
		[NonSerialized] public UIWidget CmpInfoBox_UIWidget = null;
		[NonSerialized] public UIWrapContent ScrollView_UIWrapContent = null;
		/// <summary>
		/// Spawned once and reused on every rebuild, and it is not cleared with the other lists.
		/// </summary>
		public CmpHelpInfo cmpHelpInfo = null;
		/// <summary>
		/// curScrollTime counts down by dt from finalScrollTime, and when it reaches zero the
		/// carousel moves on one page.
		/// </summary>
		public float curScrollTime = 0f;
		public float finalScrollTime = 0f;
		/// <summary>
		/// Index into cmps of the page currently centered or being scrolled to.
		/// </summary>
		public int currentIndex = 0;
		public List<CmpPageDot> pageDots = new List<CmpPageDot>();
		public List<CmpNotifInfo> cmpNotifInfos = new List<CmpNotifInfo>();
		/// <summary>
		/// All pages in display order: offers, then news, then help. cmpNotifInfos leaves out the
		/// help page, and pageDots lines up with cmps by index.
		/// </summary>
		public List<GameObject> cmps = new List<GameObject>();

		private void Instafind() {
		Dictionary<string, Component> map;
		InstaFinderUtils.Dic(gameObject, out map);
		instafound = true;
		InstaFinderUtils.Set<TinyCenterOnChild>(ref ScrollView_TinyCenterOnChild, "ScrollView_TinyCenterOnChild", map);
		InstaFinderUtils.Set<TinyCmpGrid>(ref ScrollView_TinyCmpGrid, "ScrollView_TinyCmpGrid", map);
		InstaFinderUtils.Set<Transform>(ref CmpInfoBox_Transform, "CmpInfoBox_Transform", map);
		InstaFinderUtils.Set<Transform>(ref ScrollView_Transform, "ScrollView_Transform", map);
		InstaFinderUtils.Set<Transform>(ref PageSelectionGrid_Transform, "PageSelectionGrid_Transform", map);
		InstaFinderUtils.Set<UIGrid>(ref PageSelectionGrid_UIGrid, "PageSelectionGrid_UIGrid", map);
		InstaFinderUtils.Set<UIPanel>(ref ScrollView_UIPanel, "ScrollView_UIPanel", map);
		InstaFinderUtils.Set<UIScrollView>(ref ScrollView_UIScrollView, "ScrollView_UIScrollView", map);
		InstaFinderUtils.Set<UIWidget>(ref CmpInfoBox_UIWidget, "CmpInfoBox_UIWidget", map);
		InstaFinderUtils.Set<UIWrapContent>(ref ScrollView_UIWrapContent, "ScrollView_UIWrapContent", map);

		var widgets = CmpInfoBox_Transform.GetComponentsInChildren<UIWidget>();
			widgets.Foreach(w => { _initialDepths.Add(w, w.depth); });
		}

		public static CmpInfoBox Spawn(Transform parent) {
			var cmp = ObjFromPrefab<CmpInfoBox>(ref prefab, CMP_NAME, parent) as CmpInfoBox;
			if (!cmp.instafound) {
				cmp.Instafind();
			}
			return cmp;
		}
		public void SetContentForHome() {
		// Removes the previous dots and cards through CleanupTinyCmpList. cmps holds only
		// GameObjects, so it is just cleared.
		CleanupTinyCmpList(pageDots);
		CleanupTinyCmpList(cmpNotifInfos);
		cmps.Clear();

		// Create all the offer-type CmpNotifInfos
		var offersData = PlayerManager.offerData.GetList();
		for (var i = 0; i < offersData.Count; i++) {
			var offerData = offersData[i];
			var offer = TinyDefinition.LookupDefinition<IAPOfferDef>(offerData.offerId);
			// Skips a limited offer that has no purchases left. For example, purchaseLimit 3 with
			// purchasesLeft 0 is skipped, while purchaseLimit 0 never skips here.
			if (offer.purchaseLimit > 0 && offerData.purchasesLeft <= 0) { continue; }
			var nowTime = TinyApiServer.CurrentUnixTime;
			// A time-limited offer is dropped once the server time reaches its visibleUntil
			// timestamp. When availableForMinutes is 0 this check is skipped.
			if (offer.availableForMinutes > 0 && nowTime >= offerData.visibleUntilUnixTimestamp) { continue; }

			// Each offer gets its own content object, which the click lambda captures.
			var newOfferContent = new PopupNewTierBundleContent();
			newOfferContent.offerDef = offer;
			newOfferContent.playerOfferData = offerData;
			var cmp = CmpNotifInfo.Spawn(ScrollView_Transform);
			cmp.SetContent(() => {return TinyLoc.GetText(offer.titleToken); }, () => { return string.Empty; }, offer.infoBoxIcon, () => { return TinyLoc.GetText("ui_common_more_info"); }, () => {
				TinyUI.Queue<PopupNewTierBundle>(true, newOfferContent);
			}
			, (infoCmp) => {
				// The time label shows the time left while the offer is visible. After that, if
				// representHours is above 0, it shows the time until the representUntil timestamp.
				// Otherwise it leaves the label text unchanged.
				var tsLeft = TinyApiServer.GetTimeSpanUntil(offerData.visibleUntilUnixTimestamp);
				if (tsLeft.TotalSeconds >= 0) {
					infoCmp.NotifTimeLabel_UILabel.text = tsLeft.ToHMSTimeLeftString();
				} else if (offer.representHours > 0) {
					// if it's no longer visible but it can be represented, get the represent time for display
					tsLeft = TinyApiServer.GetTimeSpanUntil(offerData.representUntilUnixTimestamp);
					if (tsLeft.TotalSeconds >= 0) {
						infoCmp.NotifTimeLabel_UILabel.text = tsLeft.ToHMSTimeLeftString();
					}
				}
			}
			);
			cmps.Add(cmp.gameObject);
			cmpNotifInfos.Add(cmp);
		}

		// Create all the DevNews CmpNotifInfos
		var validNews = DefManager.newsDataFile.GetSortedAvailableNews().Where(newsDef => {
			var shouldShow = false;
			var newsShowTime = newsDef.showTime.ToDateTime;
			if (TinyApiServer.CurrentDateTime >= newsShowTime)
				shouldShow = TinyApiServer.CurrentDateTime < newsShowTime.AddHours(DefManager.newsDataFile.infoBoxShowHours);
			return shouldShow;
		}).ToList();
		for (var i = 0; i < validNews.Count; i++) {
			var nDef = validNews[i];
			// Null news entries are skipped, so they get no page and no dot.
			if (nDef != null) {
				var cmp = CmpNotifInfo.Spawn(ScrollView_Transform);
				// The subtitle is empty when the news item has no subtitle token.
				Func<String> getLeftSubtitle = () => {
					if (string.IsNullOrEmpty(nDef.infoBoxSubtitleToken)) { return string.Empty; }
					return TinyLoc.GetText(nDef.infoBoxSubtitleToken);
				};
				cmp.SetContent(() => { return nDef.Title; }, getLeftSubtitle, nDef.infoBoxIcon, () => { return TinyLoc.GetText("ui_common_more_info"); }, () => {
					TinyUI.Queue<PopupDevNews>(true);
				}
				);
				cmps.Add(cmp.gameObject);
				cmpNotifInfos.Add(cmp);
			}
		}

		// Create the Help CmpNotifInfo
		if (cmpHelpInfo == null) {
			cmpHelpInfo = CmpHelpInfo.Spawn(ScrollView_Transform);
			cmpHelpInfo.SetContent();
		}
		cmps.Add(cmpHelpInfo.gameObject);

		// Create the Page Nav Dots
		var activeDotColor = Colors.activePurple;
		var inactiveDotColor = Color.white;
		// One dot is made per page in cmps order, so dot i matches page i. A single page gets no
		// dots.
		if (cmps.Count > 1) {
			for (var i = 0; i < cmps.Count; i++) {
				var dot = CmpPageDot.Spawn(PageSelectionGrid_Transform, activeDotColor, inactiveDotColor);
				pageDots.Add(dot);
			}
			PageSelectionGrid_UIGrid.Reposition();
		}

		// Do grid, center on first
		ScrollView_TinyCmpGrid.Init();
		ScrollView_UIScrollView.ResetPosition();
		ScrollView_TinyCenterOnChild.onCenter = OnCentering;
		// Deferred one frame. cmps[0] is read when the callback runs, from the list as it stands
		// then.
		MonoBehaviorUtility.RunNextFrame(() => {
			ScrollView_TinyCenterOnChild.InstaCenterOn(cmps[0].transform);
			ScrollView_UIWrapContent.SortNow();
			ScrollView_UIWrapContent.WrapContent();
		});

		// Setup the timing
		finalScrollTime = ArenaStars.GameDefinition.infoBoxScrollTime;
		curScrollTime = finalScrollTime;
		}
		/// <summary>
		/// Clears the panel position and clip offset together, then centers instantly on the first
		/// page. cmps must be non-empty, which SetContentForHome ensures.
		/// </summary>
		public void SnapScrollviewToCenter() {
		ScrollView_Transform.localPosition = Vector3.zero;
		ScrollView_UIPanel.clipOffset = Vector2.zero;
		ScrollView_UIPanel.ResetAndUpdateAnchors();
		ScrollView_TinyCenterOnChild.InstaCenterOn(cmps[0].transform);
		}

		/// <summary>
		/// Every information card is ticked, but the help page is not.
		/// </summary>
		public void Tick(float dt) {
		for (var i = 0; i < cmpNotifInfos.Count; i++) {
			var notifInfoCmp = cmpNotifInfos[i];
			notifInfoCmp.Tick(dt);
		}

		// While the user drags, the timer stays at its full value, so auto-advance waits one full
		// interval after the drag ends.
		if (ScrollView_UIScrollView.isDragging)
			curScrollTime = finalScrollTime;

		// The timer counts down only when no popup shows and there is more than one page, so a
		// single page never auto-scrolls.
		if (!TinyUI.IsShowingPopup() && cmps.Count > 1)
			curScrollTime -= dt;

		// When the timer runs out, the index wraps past the last page. For example, with 3 pages,
		// index 2 becomes 3, which is above 2, so it resets to 0.
		if (curScrollTime <= 0f) {
			curScrollTime = finalScrollTime;
			currentIndex++;
			if (currentIndex > cmps.Count - 1) { currentIndex = 0; }
			ScrollView_TinyCenterOnChild.CenterOn(cmps.ClampedElement(currentIndex).transform);
		}
		}
		/// <summary>
		/// An object not found in cmps falls back to index 0, and setting currentIndex here lets
		/// auto-advance continue from a page the user dragged to.
		/// </summary>
		public void OnCentering(GameObject obj) {
		var centerIndex = 0;
		for (var i = 0; i < cmps.Count; i++) {
			if (obj == cmps[i]) {
				centerIndex = i;
				break;
			}
		}
		// Selects only the dot at the centered index. With one page, pageDots is empty and nothing
		// changes.
		for (var i = 0; i < pageDots.Count; i++) {
			pageDots[i].SetSelected(i == centerIndex);
		}
		currentIndex = centerIndex;
		}

		public override void Destroy() {
			base.Destroy();
		TinyObjectPooling.Despawn(this, CMP_NAME);
		}
	}
}
