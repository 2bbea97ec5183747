using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    [Serializable]
    public class DevicePersistentData
    {
        /// <summary>
        /// Useful to compare to when we update list of new daily store items so we know at which point
        /// the player has seen them
        /// </summary>
        public int lastSeenDailyItemsUnixStamp;

        /// <summary>
        /// Last ad ended this stamp, so we can reset player ad cooldown per session
        /// </summary>
        public int lastSeenAdEndUnixStamp;

        /// <summary>
        /// List of all the card Ids that are new and have not been seen by the player yet
        /// </summary>
        public List<int> cards = new List<int>();

        /// <summary>
        /// List of all the ids of news that we've seen
        /// </summary>
        public List<int> seenNews = new List<int>();

        /// <summary>
        /// List of all the ids of the skins the player hasn't seen yet
        /// </summary>
        public List<int> skins = new List<int>();

        /// <summary>
        /// List of all the ids of the emotes that are new and the player hasn't seen yet
        /// </summary>
        public List<int> emotes = new List<int>();

        /// <summary>
        /// If true, we need t show a happy screen saying that the player has we updated
        /// their arena tier to something new
        /// </summary>
        public bool showUnlockedTier;

        /// <summary>
        /// Local notificiations that have been disabled by the players settings
        /// </summary>
        public List<eTinyLocalNotifCategoryType> disabledNotifGroups = new List<eTinyLocalNotifCategoryType>();

        /// <summary>
        /// Persistent news notifications that tell the player they have more news to see when they open the page
        /// and the news has not yet been marked as seen
        /// </summary>
        public List<PersistentNewsNotif> persistentNews = new List<PersistentNewsNotif>();

        /// <summary>
        /// The list of icons that are new and haven't been seen.
        /// </summary>
        public List<int> currentIcons = new List<int>();

        /// <summary>
        /// Useful to tell if the player has unlocked a new tier or not
        /// </summary>
        public int highestArenaSeen = -1;

        /// <summary>
        /// Whether or not player has yet seen a screen indicating they unlocked a new bounty (tied to winning their first tournament)
        /// </summary>
        public bool shownBountysUnlocked;

        public DevicePersistentData()
        {

        }

        public void Save()
        {
            // Expired news is pruned before each write, so the saved file does not grow with stale
            // entries.
            PruneExpiredPersistentNews();
            string path = ArenaStars.GetDevicePersistentDataPath();
            TinyUtils.SaveDataFile<DevicePersistentData>(path, this, false, false);
        }

        /// <summary>
        /// Remove any news item persistence that is expired.  Helps to prune data we're saving
        /// </summary>
        public void PruneExpiredPersistentNews()
        {
            // Iterates backwards, so RemoveAt does not shift entries that are still to be checked.
            for (int i = persistentNews.Count - 1; i >= 0; i--)
            {
                NewsDef def = persistentNews[i].Def;
                // An entry is dropped when its def is gone, disabled, or its notification time has
                // passed.
                if (def == null || def.enabled == false || def.notifTime.ToDateTime < TinyApiServer.CurrentDateTime)
                {
                    persistentNews.RemoveAt(i);
                    continue;
                }
            }
        }

        /// <summary>
        /// Make sure the player gets a notification for this news item until they've seen it
        /// </summary>
        public void AddPersistentNewsNotif(NewsDef def)
        {
            // Deduplicates by news def id, so repeated calls for the same news keep a single
            // notification.
            bool newsExists = false;
            for (int i = 0; i < persistentNews.Count; i++)
            {
                if (persistentNews[i].newsDefId == def.id)
                {
                    newsExists = true;
                    break;
                }
            }

            // If this is a new news def, add it
            if (!newsExists)
            {
                PersistentNewsNotif notif = new PersistentNewsNotif(def);
                persistentNews.Add(notif);
            }
        }


        public bool HasNews()
        {
            // News counts as new when any currently available item is missing from seenNews, so
            // expired news never counts.
            List<NewsDef> sortedNews = DefManager.newsDataFile.GetSortedAvailableNews();
            for (int i = 0; i < sortedNews.Count; i++)
                if (seenNews.IndexOf(sortedNews[i].id) == -1)
                    return true;

            return false;
        }

        public bool IsNewsNew(int defId)
        {
            return seenNews.IndexOf(defId) == -1;
        }

        public void SeenNewsItems()
        {
            List<NewsDef> sortedNews = DefManager.newsDataFile.GetSortedAvailableNews();
            for (int i = 0; i < sortedNews.Count; i++)
            {
                if (seenNews.IndexOf(sortedNews[i].id) == -1)
                    seenNews.Add(sortedNews[i].id);
            }
            // Saves every time, even when nothing was added.
            Save();
        }

        /// <summary>
        /// Do we have any new cards we should show as being new?
        /// </summary>
        /// <returns></returns>
        public bool HasNewCards()
        {
            return (cards.Count > 0);
        }

        /// <summary>
        /// Check if a given card is new
        /// </summary>
        public bool IsCardNew(int defId)
        {
            return (cards.IndexOf(defId) != -1);
        }

        /// <summary>
        /// Add a new card
        /// </summary>
        public void AddNewCard(int defId)
        {
            // Cards, skins and emotes are kept as duplicate-free id lists, and the file is saved
            // only when the list actually changes.
            var index = cards.IndexOf(defId);
            if (index == -1)
            {
                cards.Add(defId);
                Save();
            }
        }
        
        /// <summary>
        /// Clear a new card that is new
        /// </summary>
        /// <param name="defId"></param>
        public void ClearNewCard(int defId)
        {
            var index = cards.IndexOf(defId);
            if (index != -1)
            {
                cards.Remove(defId);
                Save();
            }
        }

        public bool HasNewCardsOfType(eCardType cardType)
        {
            // Only enabled cards of this type are checked, so a new-card marker for a disabled
            // card never shows here.
            List<CardDef> cardTypeList = TinyDefinition.GetDefs<CardDef>().Where(c => c.enabled && c.cardType == cardType).ToList();
            for (int i = 0; i < cardTypeList.Count; i++)
            {
                if (IsCardNew(cardTypeList[i].id))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Do we have any new skins?
        /// </summary>
        /// <returns></returns>
        public bool HasNewSkins()
        {
            return (skins.Count > 0);
        }

        /// <summary>
        /// Check if we consider a given skin new to the player
        /// </summary>
        public bool IsSkinNew(int defId)
        {
            return (skins.IndexOf(defId) != -1);
        }

        /// <summary>
        /// Mark a skin as new
        /// </summary>
        /// <param name="defId"></param>
        public void AddNewSkin(int defId)
        {
            var index = skins.IndexOf(defId);
            if (index == -1)
            {
                skins.Add(defId);
                Save();
            }
        }

        /// <summary>
        /// The player has seen this skin, so stop saving it as being new
        /// </summary>
        public void ClearNewSkin(int defId)
        {
            var index = skins.IndexOf(defId);
            if (index != -1)
            {
                skins.Remove(defId);
                Save();
            }
        }

        /// <summary>
        /// Do we have any new emotes?
        /// </summary>
        /// <returns></returns>
        public bool HasNewEmotes()
        {
            return (emotes.Count > 0);
        }

        /// <summary>
        /// Check if an emote is considered new at the moment
        /// </summary>
        /// <param name="defId"></param>
        /// <returns></returns>
        public bool IsEmoteNew(int defId)
        {
            return (emotes.IndexOf(defId) != -1);
        }

        /// <summary>
        /// Mark an emote as new
        /// </summary>
        public void AddNewEmote(int defId)
        {
            var index = emotes.IndexOf(defId);
            if (index == -1)
            {
                emotes.Add(defId);
                Save();
            }
        }

        /// <summary>
        /// The player has seen this emote, so stop saving it as being new
        /// </summary>
        /// <param name="defId"></param>
        public void ClearNewEmote(int defId)
        {
            var index = emotes.IndexOf(defId);
            if (index != -1)
            {
                emotes.Remove(defId);
                Save();
            }
        }

        /// <summary>
        /// Track when the player has seen the new daily items
        /// </summary>
        /// <param name="stamp"></param>
        public void AddNewDailyItemSeenStamp(int stamp)
        {
            lastSeenDailyItemsUnixStamp = stamp;
            Save();
        }

        /// <summary>
        /// Track when the player has last seen an ad end, so we can display all new 
        /// ball ads for a fresh session after their last ad end cooldown ends
        /// </summary>
        /// <param name="stamp"></param>
        public void AddNewAdSeenStamp(int stamp)
        {
            lastSeenAdEndUnixStamp = stamp;
            Save();
        }

        /// <summary>
        /// Disable a group of notifications from firing so it doesnt tell the player about stuff they dont care about
        /// </summary>
        public void SetNotifGroupDisabled(bool disable, eTinyLocalNotifCategoryType notif)
        {
            if (disable)
            {
                // No duplicate entries are allowed, and the file is saved only on a real change.
                if (disabledNotifGroups.IndexOf(notif) < 0)
                {
                    disabledNotifGroups.Add(notif);
                    Save();
                }
            }
            else
            {
                if (disabledNotifGroups.Remove(notif))
                {
                    Save();
                }
            }
        }

        /// <summary>
        /// Check if a given local notification is enabled. Return false if player has them set that way
        /// </summary>
        public bool IsNotifGroupEnabled(eTinyLocalNotifCategoryType notif)
        {
            return disabledNotifGroups.IndexOf(notif) < 0;
        }
    }
}
