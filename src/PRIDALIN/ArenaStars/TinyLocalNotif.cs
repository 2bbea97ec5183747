namespace PRIDALIN.ArenaStars
{ 
    /// <summary>
    /// Local notification categories
    /// </summary>
    public enum eTinyLocalNotifCategoryType
    {
        /// <summary>
        /// None is zero, so an unset category defaults to None.
        /// </summary>
        None, 
        Chests, 
        Bounties, 
        Reminders, 
        Quests, 
        /// <summary>
        /// COUNT equals the number of members before it, five here, so it stays valid as an array
        /// size only while it remains last.
        /// </summary>
        COUNT
    }

    /// <summary>
    /// Local notification types
    /// </summary>
    public enum eTinyLocalNotifType
    {
        ChestReady,
        ChestForgotten,
    
        MissYou,
        WeMissYou,
    
        ForgotDailyCrownChest,
        NewDailyCrownsAvailable,
        
        CommonChestReady,
        RareChestReady,
        EpicChestReady,
        LegendaryChestReady,
        HeroicChestReady,
        
        NextScheduledQuest,
        
        /// <summary>
        /// Count is eleven, the number of types above it; NewsNotif sits at 10000 so it stays clear
        /// of this range as types are added.
        /// </summary>
        Count, // sentinel, max limit for personal local notifications
        
        NewsNotif = 10000,

        // The names the scheduling code in ArenaStars uses for the types above.
        ForgotChestNotif = ChestForgotten,
        MissYou1 = MissYou,
        MissYou2 = WeMissYou,
        ReadyDailyCrowns = ForgotDailyCrownChest,
        DailyQuestsReset = NewDailyCrownsAvailable,
        QuestAvailable = NextScheduledQuest,
    }

}
