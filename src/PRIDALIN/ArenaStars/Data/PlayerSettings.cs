using System;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// The player's options, kept on the device (ArenaStars.LoadLocalSettings) and on the server.
    /// ApplySettings hands the sound choices to the audio.
    /// </summary>
    [Serializable]
    public class ArenaStarPlayerSettings
    {
        public bool musicEnabled = true;
        public bool soundEnabled = true;
        public bool enableTapFx = true;
        public bool notificationsDisabled;
        public bool initialLanguageSelected;
        public eTinyLocLanguage language;
        public bool enableShowPing;
        public TipData tipData;

        public void ApplySettings()
        {
            TinyAudio.musicEnabled = musicEnabled;
            TinyAudio.soundEnabled = soundEnabled;
        }
    }

    /// <summary>
    /// player/saveSettings: the options the server keeps
    /// </summary>
    [Serializable]
    public class SaveSettingsRequestData : AuthenticatedServerRequest
    {
        public bool musicEnabled;
        public bool soundEnabled;
        public bool preferLeftSide;
        public bool enableTapFx;
        public bool notificationsDisabled;
        public bool initialLanguageSelected;
        public int language;
    }
}
