/*
 * Shows one news post with an optional countdown, links and a notify button. Spawn builds the
 * entry and, on first use, wires its references and creates a hidden spinner and a TinyLinks
 * helper. SetContent fills the title, date, body and banner, choosing either a sprite banner or a
 * downloaded one, and decides whether the expiry countdown and notify button appear. SetPositions
 * must follow it to stack the links and footer under the body text and resize the container and
 * its collider. Tick refreshes the countdown and spinner, NotifyMe stores the post in device data,
 * and Destroy frees any downloaded texture before returning the entry to the pool.
 */
using PRIDALIN.ArenaStars.GameFramework;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
    public partial class CmpDevNewsEntry : TinyCmp
    {
        #region Instafind

        [NonSerialized]
        public bool instafound = false;
        [NonSerialized] public BoxCollider2D NewsContainer_BoxCollider2D;
        [NonSerialized] public BoxCollider2D NotifyMeButton_BoxCollider2D;
        [NonSerialized] public TinyButton NotifyMeButton_TinyButton;
        [NonSerialized] public TinyLabel TitleLabel_TinyLabel;
        [NonSerialized] public TinyLabel DateLabel_TinyLabel;
        [NonSerialized] public TinyLabel ContentLabel_TinyLabel;
        [NonSerialized] public TinyLabel ExpireLabel_TinyLabel;
        [NonSerialized] public TinyLabel NotifyMeLabel_TinyLabel;
        [NonSerialized] public Transform CmpDevNewsEntry_Transform;
        [NonSerialized] public Transform NewsContainer_Transform;
        [NonSerialized] public Transform TitleContainer_Transform;
        [NonSerialized] public Transform TitleBacking_Transform;
        [NonSerialized] public Transform TitleLabel_Transform;
        [NonSerialized] public Transform DateLabel_Transform;
        [NonSerialized] public Transform DateBacking_Transform;
        [NonSerialized] public Transform ImageContainer_Transform;
        [NonSerialized] public Transform NewsBanner_Transform;
        [NonSerialized] public Transform WWWNewsBanner_Transform;
        [NonSerialized] public Transform SpinnerContainer_Transform;
        [NonSerialized] public Transform ContentLabel_Transform;
        [NonSerialized] public Transform LinkGrid_Transform;
        [NonSerialized] public Transform PostContent_Transform;
        [NonSerialized] public Transform ExpireLabel_Transform;
        [NonSerialized] public Transform NotifyMeButton_Transform;
        [NonSerialized] public Transform NotifyMeButtonOuter_Transform;
        [NonSerialized] public Transform NotifyMeButtonInner_Transform;
        [NonSerialized] public Transform NotifyMeLabel_Transform;
        [NonSerialized] public UIGrid LinkGrid_UIGrid;
        [NonSerialized] public UILabel TitleLabel_UILabel;
        [NonSerialized] public UILabel DateLabel_UILabel;
        [NonSerialized] public UILabel ContentLabel_UILabel;
        [NonSerialized] public UILabel ExpireLabel_UILabel;
        [NonSerialized] public UILabel NotifyMeLabel_UILabel;
        [NonSerialized] public UISprite TitleBacking_UISprite;
        [NonSerialized] public UISprite DateBacking_UISprite;
        [NonSerialized] public UISprite NewsBanner_UISprite;
        [NonSerialized] public UISprite NotifyMeButton_UISprite;
        [NonSerialized] public UISprite NotifyMeButtonOuter_UISprite;
        [NonSerialized] public UISprite NotifyMeButtonInner_UISprite;
        [NonSerialized] public UITexture WWWNewsBanner_UITexture;
        [NonSerialized] public UIWidget NewsContainer_UIWidget;
        [NonSerialized] public UIWidget LinkGrid_UIWidget;
        [NonSerialized] public UIWidget PostContent_UIWidget;
        /// <summary>
        /// Besides filling references, this creates the entry's spinner and TinyLinks; because
        /// Spawn calls it only while instafound is false, each instance gets one of each.
        /// </summary>
        private void Instafind()
        {
            var components = new Dictionary<string, Component>();
            InstaFinderUtils.Dic(gameObject, out components);
            instafound = true;
            InstaFinderUtils.Set(ref NewsContainer_BoxCollider2D, "NewsContainer_BoxCollider2D", components);
            InstaFinderUtils.Set(ref NotifyMeButton_BoxCollider2D, "NotifyMeButton_BoxCollider2D", components);
            InstaFinderUtils.Set(ref NotifyMeButton_TinyButton, "NotifyMeButton_TinyButton", components);
            InstaFinderUtils.Set(ref TitleLabel_TinyLabel, "TitleLabel_TinyLabel", components);
            InstaFinderUtils.Set(ref DateLabel_TinyLabel, "DateLabel_TinyLabel", components);
            InstaFinderUtils.Set(ref ContentLabel_TinyLabel, "ContentLabel_TinyLabel", components);
            InstaFinderUtils.Set(ref ExpireLabel_TinyLabel, "ExpireLabel_TinyLabel", components);
            InstaFinderUtils.Set(ref NotifyMeLabel_TinyLabel, "NotifyMeLabel_TinyLabel", components);
            InstaFinderUtils.Set(ref CmpDevNewsEntry_Transform, "CmpDevNewsEntry_Transform", components);
            InstaFinderUtils.Set(ref NewsContainer_Transform, "NewsContainer_Transform", components);
            InstaFinderUtils.Set(ref TitleContainer_Transform, "TitleContainer_Transform", components);
            InstaFinderUtils.Set(ref TitleBacking_Transform, "TitleBacking_Transform", components);
            InstaFinderUtils.Set(ref TitleLabel_Transform, "TitleLabel_Transform", components);
            InstaFinderUtils.Set(ref DateLabel_Transform, "DateLabel_Transform", components);
            InstaFinderUtils.Set(ref DateBacking_Transform, "DateBacking_Transform", components);
            InstaFinderUtils.Set(ref ImageContainer_Transform, "ImageContainer_Transform", components);
            InstaFinderUtils.Set(ref NewsBanner_Transform, "NewsBanner_Transform", components);
            InstaFinderUtils.Set(ref WWWNewsBanner_Transform, "WWWNewsBanner_Transform", components);
            InstaFinderUtils.Set(ref SpinnerContainer_Transform, "SpinnerContainer_Transform", components);
            InstaFinderUtils.Set(ref ContentLabel_Transform, "ContentLabel_Transform", components);
            InstaFinderUtils.Set(ref LinkGrid_Transform, "LinkGrid_Transform", components);
            InstaFinderUtils.Set(ref PostContent_Transform, "PostContent_Transform", components);
            InstaFinderUtils.Set(ref ExpireLabel_Transform, "ExpireLabel_Transform", components);
            InstaFinderUtils.Set(ref NotifyMeButton_Transform, "NotifyMeButton_Transform", components);
            InstaFinderUtils.Set(ref NotifyMeButtonOuter_Transform, "NotifyMeButtonOuter_Transform", components);
            InstaFinderUtils.Set(ref NotifyMeButtonInner_Transform, "NotifyMeButtonInner_Transform", components);
            InstaFinderUtils.Set(ref NotifyMeLabel_Transform, "NotifyMeLabel_Transform", components);
            InstaFinderUtils.Set(ref LinkGrid_UIGrid, "LinkGrid_UIGrid", components);
            InstaFinderUtils.Set(ref TitleLabel_UILabel, "TitleLabel_UILabel", components);
            InstaFinderUtils.Set(ref DateLabel_UILabel, "DateLabel_UILabel", components);
            InstaFinderUtils.Set(ref ContentLabel_UILabel, "ContentLabel_UILabel", components);
            InstaFinderUtils.Set(ref ExpireLabel_UILabel, "ExpireLabel_UILabel", components);
            InstaFinderUtils.Set(ref NotifyMeLabel_UILabel, "NotifyMeLabel_UILabel", components);
            InstaFinderUtils.Set(ref TitleBacking_UISprite, "TitleBacking_UISprite", components);
            InstaFinderUtils.Set(ref DateBacking_UISprite, "DateBacking_UISprite", components);
            InstaFinderUtils.Set(ref NewsBanner_UISprite, "NewsBanner_UISprite", components);
            InstaFinderUtils.Set(ref NotifyMeButton_UISprite, "NotifyMeButton_UISprite", components);
            InstaFinderUtils.Set(ref NotifyMeButtonOuter_UISprite, "NotifyMeButtonOuter_UISprite", components);
            InstaFinderUtils.Set(ref NotifyMeButtonInner_UISprite, "NotifyMeButtonInner_UISprite", components);
            InstaFinderUtils.Set(ref WWWNewsBanner_UITexture, "WWWNewsBanner_UITexture", components);
            InstaFinderUtils.Set(ref NewsContainer_UIWidget, "NewsContainer_UIWidget", components);
            InstaFinderUtils.Set(ref LinkGrid_UIWidget, "LinkGrid_UIWidget", components);
            InstaFinderUtils.Set(ref PostContent_UIWidget, "PostContent_UIWidget", components);

            var originalWidget = CmpDevNewsEntry_Transform.GetComponentsInChildren<UIWidget>();
            originalWidget.Foreach((w) => _initialDepths.Add(w, w.depth));
            // The spinner starts hidden; LoadWWWImage shows it only while a download is pending.
            _spinner = CmpSpinner.Spawn(SpinnerContainer_Transform);
            _spinner.CmpSpinner_Transform.SetActive(false);

            tinyLinks = new TinyLinks();
        }

        #endregion

        private const string CMP_NAME = "CmpDevNewsEntry";
        private static GameObject prefab;

        public static CmpDevNewsEntry Spawn(Transform parent)
        {
            CmpDevNewsEntry spawned = ObjFromPrefab(ref prefab, CMP_NAME, parent) as CmpDevNewsEntry;

            if (!spawned.instafound)
            {
                spawned.Instafind();
            }

            return spawned;
        }

        /// <summary>
        /// _showTime and _availableFor together give the expiry moment that SetTime counts down to.
        /// </summary>
        private DateTime _showTime;
        private NewsDef _newsDef;
        private TimeSpan _availableFor;
        private CmpSpinner _spinner;
        /// <summary>
        /// Banner texture built by LoadWWWImage and owned by this entry; it is destroyed when a new
        /// one replaces it or in Destroy.
        /// </summary>
        private Texture2D _wwwTexture;
        public TinyLinks tinyLinks;

        /// <summary>
        /// Adds the current post to persistent device data and saves at once. It needs SetContent
        /// to have run first, because it passes _newsDef.
        /// </summary>
        public void NotifyMe()
        {
            PlayerManager.persistentDeviceData.AddPersistentNewsNotif(_newsDef);
            PlayerManager.persistentDeviceData.Save();
        }

        /// <summary>
        /// Must run before Tick, SetTime, SetPositions or NotifyMe, which all read _newsDef.
        /// </summary>
        public void SetContent(NewsDef news)
        {
            NotifyMeButton_TinyButton.clickCallback = NotifyMe;
            _showTime = news.showTime.ToDateTime;
            // availableMinutes becomes a span, so 90 gives 1 hour 30 minutes.
            _availableFor = new TimeSpan(0, news.availableMinutes, 0);
            _newsDef = news;
            TitleLabel_UILabel.text = news.Title;
            DateLabel_UILabel.text = news.showTime.GetDateString();
            ContentLabel_UILabel.supportEncoding = true;
            ContentLabel_UILabel.text = news.Body;
            // Only one of the two banners is active, matching iconIsURL.
            WWWNewsBanner_Transform.SetActive(news.iconIsURL);
            NewsBanner_Transform.SetActive(!news.iconIsURL);
            ExpireLabel_Transform.SetActive(_newsDef.showAvailableFor);
            // Fills the countdown now so it is not blank until the next Tick; it does nothing when
            // showAvailableFor is false.
            SetTime();
            NotifyMeButton_Transform.SetActive(_newsDef.showNotifyMe);

            // A URL banner fills in later through a coroutine started by
            // MonoBehaviorUtility.StartCR; otherwise icon is used directly as a sprite name.
            if (news.iconIsURL)
            {
                MonoBehaviorUtility.StartCR(LoadWWWImage(news.icon));
            }
            else
            {
                NewsBanner_UISprite.spriteName = news.icon;
            }
        }

        /// <summary>
        /// Lays out from the body text's bottom edge downward, so it belongs after SetContent has
        /// set the label text and _newsDef.
        /// </summary>
        public void SetPositions()
        {
            var lastY = ContentLabel_UILabel.GetMidBottom().y;
            // The link grid starts 16 units below the middle of the body text's bottom edge.
            LinkGrid_Transform.SetY(lastY);
            LinkGrid_Transform.IncLocalY(-16);

            // Init receives the post's links even when the list is null or empty. Only when there
            // is at least one link does the footer move down to the links' lowest bound; otherwise
            // it sits right at the body text's bottom edge.
            tinyLinks.Init(LinkGrid_UIGrid, _newsDef.tinyLinks);
            if (_newsDef.tinyLinks != null && _newsDef.tinyLinks.Length > 0)
            {
                lastY = tinyLinks.bounds.min.y;
                PostContent_Transform.SetY(lastY);
            }
            else
            {
                PostContent_Transform.SetY(lastY);
            }

            if (_newsDef.showAvailableFor)
            {
                lastY = DateLabel_UILabel.GetMidBottom().y;
            }

            if (_newsDef.showNotifyMe)
            {
                lastY = NotifyMeButton_UISprite.GetMidBottom().y;
            }

            // The container is set to zero size before measuring so its old size cannot widen the
            // bounds. It is then resized to the measured width and height of its contents,
            // truncated to whole units.
            NewsContainer_UIWidget.SetDimensions(0, 0);
            var bounds = NGUIMath.CalculateRelativeWidgetBounds(NewsContainer_Transform);
            NewsContainer_UIWidget.SetDimensions((int)bounds.size.x, (int)bounds.size.y);

            // Only the collider's height follows the new size; its width stays as it was.
            NewsContainer_BoxCollider2D.size = new Vector2(NewsContainer_BoxCollider2D.size.x, NewsContainer_UIWidget.height);
        }

        /// <summary>
        /// Recomputes the countdown on every tick so the expiry text stays current, and advances
        /// the spinner if one exists.
        /// </summary>
        public void Tick(float dt)
        {
            SetTime();

            if (_spinner != null)
            {
                _spinner.Tick(dt);
            }
        }

        private void SetTime()
        {
            if (_newsDef.showAvailableFor)
            {
                // Remaining time is _availableFor minus the time since _showTime, measured against
                // TinyApiServer.CurrentDateTime. With 60 minutes available and the post shown 45
                // minutes ago, 15 minutes are left.
                var timeSinceShown = TinyApiServer.CurrentDateTime.Subtract(_showTime);
                var availableTime = _availableFor.Subtract(timeSinceShown);

                // The {TIME} placeholder in the localized template is replaced by the formatted
                // remaining time.
                ExpireLabel_UILabel.text = (TinyLoc.GetText("ui_common_available_for_time")).Replace("{TIME}", availableTime.ToHMSTimeLeftString());
            }
        }

        /// <summary>
        /// Shows the spinner while downloading, then copies the result into a new point-filtered
        /// texture of the same size for the banner. The downloaded texture and the banner's
        /// previous one are destroyed.
        /// </summary>
        private IEnumerator LoadWWWImage(string url)
        {
            if (_spinner != null)
            {
                _spinner.CmpSpinner_Transform.SetActive(true);
            }

            // The using block disposes the request once the image has been copied into the new
            // texture.
            using (WWW www = new WWW(url))
            {
                yield return www;

                if (_spinner != null)
                {
                    _spinner.CmpSpinner_Transform.SetActive(false);
                }

                // The downloaded texture is read only for its width and height;
                // LoadImageIntoTexture then fills tex with the image data.
                Texture2D downloaded = www.texture;
                Texture2D tex = new Texture2D(downloaded.width, downloaded.height);
                UnityEngine.Object.Destroy(downloaded);
                tex.filterMode = FilterMode.Point;
                www.LoadImageIntoTexture(tex);
                WWWNewsBanner_UITexture.mainTexture = tex;
                if (_wwwTexture != null)
                {
                    UnityEngine.Object.Destroy(_wwwTexture);
                }
                _wwwTexture = tex;
            }
        }

        public override void Destroy()
        {
            base.Destroy();
            if (_wwwTexture != null)
            {
                // The UITexture reference is cleared first so it does not point at a destroyed
                // texture. _wwwTexture is then nulled so a later load or Destroy does not try to
                // destroy the same texture again.
                WWWNewsBanner_UITexture.mainTexture = null;
                UnityEngine.Object.Destroy(_wwwTexture);
                _wwwTexture = null;
            }
            // Returned to the pool under CMP_NAME, the key Spawn passes to ObjFromPrefab.
            TinyObjectPooling.Despawn(this, CMP_NAME);
        }
    }
}
