/*
 * Boots the client and then acts as its central hub for the rest of the session. Start initializes
 * the UI, audio, notification and API subsystems, creates a server connection and runs LoadingCR.
 * LoadingCR chains language detection, a connectivity and server-list check, login, asset bundles,
 * JSON definitions, object prewarming and IAP setup, then opens either the tutorial battle or the
 * main screen. The static _state moves between loading, main screen, matchmaking and battle as
 * server events arrive and battles load or end. The class also pools unit and engine avatars,
 * debounces team and settings saves, schedules local notifications when focus is lost and shows
 * blocking popups for API server callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;
using Google.FlatBuffers;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using PRIDALIN.ArenaStars.fb;
using UnityEngine;
using UnityEngine.Purchasing;

namespace PRIDALIN.ArenaStars {
    /// <summary>
    /// Scene singleton: Start stores this object in the static instance field, so static members
    /// that reach instance need Start to have run first.
    /// </summary>
    public class ArenaStars : MonoBehaviour, ITinyApiServerCallbacks, ITinyLocalNotifHandler {
        /// <summary>
        /// Created lazily by CreateServerConnection and kept across disconnects; only its event
        /// handlers are detached and reattached.
        /// </summary>
        public TTServerConnection serverConnection;
        /// <summary>
        /// Guards against subscribing the same handlers twice; CleanupServerConnection clears it so
        /// the next HookupConnectionListeners call attaches them again.
        /// </summary>
        private bool _listenersHookedUp;
        /// <summary>
        /// Converts the day counts in the notification defs into seconds in ScheduleWeMissYou; for
        /// example, 2 days become 172800 seconds.
        /// </summary>
        public const int SECONDS_IN_A_DAY = 86400;
        public Camera battleCamera;

        public GameObject diorama;
        public Renderers dioramaRenderers;
        public Animator dioramaAnimator;
        /// <summary>
        /// Records the state the diorama is fading toward, not its current alpha; it is set before
        /// the fade runs, so a repeated request for the same state starts no second fade.
        /// </summary>
        public static bool showingDiorama;
        /// <summary>
        /// Duration in seconds of each diorama fade passed to TinyCR.Fade.
        /// </summary>
        public const float DIORAMA_FADE_TIME = 0.4f;

        /// <summary>
        /// Replaced by the list from the game/getServers response; FindBestLobbyServer pings this
        /// list, and WaitUntilPingCompletedCR connects to the best server in it.
        /// </summary>
        public List<ServerSettings> matchMakingServers;
        public static ArenaStars instance;

        /// <summary>
        /// Free engine avatars kept for reuse. Items are taken from index 0 and returned at the
        /// end, so the oldest returned avatar is reused first.
        /// </summary>
        private readonly List<EngineAvatar> _cachedEngines = new List<EngineAvatar>();
        /// <summary>
        /// Free unit avatars, with the same take-from-front, add-to-back order as the engine cache.
        /// </summary>
        private readonly List<UnitAvatar> _cachedUnits = new List<UnitAvatar>();

        /// <summary>
        /// App phase shared through the static State and InBattle accessors; Start, server events,
        /// ShowMainScreen, LoadGame and the matchmaking methods write it.
        /// </summary>
        private static ApplicationState _state;
        /// <summary>
        /// Read from disk by LoadLocalSettings, then replaced by the server copy in
        /// InitializePlayerData, which keeps only the two device-only fields.
        /// </summary>
        public static ArenaStarPlayerSettings localSettings;

        /// <summary>
        /// Current battle, created in OnJoinedRoom, ticked in Update and released in CleanupGame;
        /// null outside a battle.
        /// </summary>
        private Game _game;

        public TutorialUnit tutorialUnitPrefab;
        public UnitAvatar unitPrefab;
        public EngineAvatar enginePrefab;
        public ProjectileAvatar projectilePrefab;
        public PropAvatar propPrefab;
        public Arena arenaPrefab;
        public GameDef gameDef;
        /// <summary>
        /// Static copy of the inspector gameDef, assigned in Start, so static code can reach it
        /// through GameDefinition.
        /// </summary>
        private static GameDef _gameDef;
        /// <summary>
        /// Handle of the pending delayed team save, which SaveCurrentTeam cancels and restarts.
        /// </summary>
        public static Coroutine teamSaveCR;
        /// <summary>
        /// Handle of the pending delayed settings upload, which QueueSaveSettingsToServer cancels
        /// and restarts.
        /// </summary>
        private static Coroutine _saveSettingsToServerCR;

        /// <summary>
        /// Countdown in seconds that Update lowers every frame and that can go negative;
        /// OnApplicationFocus sends a time sync only once it reaches zero or less, then resets it
        /// to 15.
        /// </summary>
        private float _syncServerTime = 15.0f;

        private long _tutorialTrackId = -1;
        /// <summary>
        /// Set once the game/startTutorial request succeeds; read at the end of LoadingCR to choose
        /// between the scripted battle and the main screen.
        /// </summary>
        private bool _shouldStartTutorial;

        /// <summary>
        /// Set in LoginCR when the player is signed in to a social platform but the server has no
        /// account linked to it; cleared when no such check is needed.
        /// </summary>
        public bool shouldLinkNewAccount;

        public static bool InBattle {
            get { return _state == ApplicationState.InBattle; }
        }

        public static ApplicationState State {
            get { return _state; }
        }

        public static bool IsDebug {
            get {
                return false;
            }
        }

        public event Action<eServerConnectionEvent, ConnectionState> OnServerEvent;
        public event Action<ConnectionState, ConnectionState> OnServerStateChange;

        public static List<Action> debugGizmoActions = new List<Action>();

        /// <summary>
        /// Returns null until Start has copied the inspector definition into the static field.
        /// </summary>
        public static GameDef GameDefinition {
            get {
                if (_gameDef != null) {
                    return _gameDef;
                }
                return null;
            }
        }

        /// <summary>
        /// Needs instance, so it throws if it is read before Start has run.
        /// </summary>
        public static Camera BattleCamera {
            get { return instance.battleCamera; }
        }

        // Use this for initialization
        void Start() {
            // These two assignments come first so that the static accessors work for everything
            // initialized below and for the loading coroutine.
            instance = this;
            _gameDef = gameDef;

            //initialize diorama stuff
            dioramaRenderers = diorama.GetComponent<Renderers>();

            TinyUI.Init(TinyUI.CurrentSettings);
            TinyAudio.Init(gameObject);
            // Passes this object as the notification handler, so the notification manager calls
            // back into the ITinyLocalNotifHandler methods at the end of this class.
            TinyLocalNotifManager.Init(this, 12);

            string webReqAddress = string.Empty;
            webReqAddress = "https://as.arena-game.example";

            // Sets the API base address and the client version string, and registers this object
            // for the ITinyApiServerCallbacks methods below.
            TinyApiServer.Initialize(webReqAddress, "0.10.3", this);
            TinyRes.Initialize();
            
            // Stays at Loading until ShowMainScreen or a server event changes it.
            _state = ApplicationState.Loading;

            // Created before loading starts so that the ping FindBestLobbyServer starts during
            // CheckInternetConnectionCR has a connection to use.
            CreateServerConnection();

            // Keeps the device screen from dimming while the app runs.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            StartCoroutine(LoadingCR());
        }

        /// <summary>
        /// Waits for any ping still running, then reattaches the listeners, which a disconnect may
        /// have removed. It then marks the app as searching and connects to the best server found
        /// by the ping. If the connection is null, it only waits.
        /// </summary>
        private IEnumerator WaitUntilPingCompletedCR() {
            while (serverConnection != null && serverConnection.pingInProgress) {
                yield return null;
            }

            if (serverConnection != null) {
                HookupConnectionListeners();

                _state = ApplicationState.SearchingForMatch;
                string hash = string.Empty;
                // The hash is passed empty; the remaining arguments go unchanged to the
                // connection.
                serverConnection.ConnectToBestServer(matchMakingServers, hash, 1);
            }
            yield return null;
        }

        /// <summary>
        /// Makes sure a connection exists and has listeners, then starts pinging the current
        /// matchmaking list. ConnectToServer later waits for this ping to finish.
        /// </summary>
        public void FindBestLobbyServer() {
            CreateServerConnection();

            if (serverConnection != null) {
                serverConnection.FindBestServerFromPing(matchMakingServers);
            }
        }

        /// <summary>
        /// Returns at once; the connection attempt happens in the coroutine after the ping
        /// completes.
        /// </summary>
        public void ConnectToServer() {
            StartCoroutine(WaitUntilPingCompletedCR());
        }

        /// <summary>
        /// Can be called repeatedly; it reuses an existing connection, and the flag inside
        /// HookupConnectionListeners prevents double subscription.
        /// </summary>
        public void CreateServerConnection() {
            if (serverConnection == null) {
                serverConnection = new TTServerConnection();
            }

            HookupConnectionListeners();
        }

        private void HookupConnectionListeners() {
            if (serverConnection != null && !_listenersHookedUp) {
                serverConnection.OnServerEvent += OnTTServerEvent;
                serverConnection.OnStateChange += OnStateChange;
                _listenersHookedUp = true;
            }
        }

        /// <summary>
        /// Needs both serverConnection and _game to exist. It switches the connection into the
        /// multi-server join state and hands the same connection to the running game.
        /// </summary>
        public void ReconnectToMultiServer() {
            HookupConnectionListeners();

            serverConnection.SetState((new JoinMultiServerState(true)));

            _game.SetConnection(serverConnection);
        }

        /// <summary>
        /// Detaches the handlers but keeps the connection object. The flag is reset even when there
        /// is no connection, so the next hookup always attaches.
        /// </summary>
        public void CleanupServerConnection() {
            if (serverConnection != null) {
                serverConnection.OnServerEvent -= OnTTServerEvent;
                serverConnection.OnStateChange -= OnStateChange;
            }

            _listenersHookedUp = false;
        }

        private void OnTTServerEvent(eServerConnectionEvent e, ConnectionState state) {
            // Any connection loss or leaving match-making unhooks the listeners and returns the
            // state to the main screen. The connection object itself is kept for reuse. This runs
            // before the listeners hear of it, so one that connects again (the game's rejoin)
            // hooks them up for the new attempt.
            switch (e) {
            case eServerConnectionEvent.Disconnect:
            case eServerConnectionEvent.ConnectTimeout:
            case eServerConnectionEvent.FailedToConnect:
            case eServerConnectionEvent.LeftMatchMaking:
                CleanupServerConnection();
                _state = ApplicationState.MainScreen;
                break;
            }

            // Subscribers are notified after the state change above, so they already see
            // MainScreen for loss or leave events.
            if (OnServerEvent != null) {
                OnServerEvent(e, state);
            }
        }

        private void OnStateChange(ConnectionState newState, ConnectionState oldState) {
            // Forwards the arguments in the connection's order, new state first, then old state.
            OnServerStateChange.SafeInvoke(newState, oldState);
        }

        /// <summary>
        /// If the settings file is missing or cannot be read, LoadDataFile yields null and defaults
        /// are used. Applying the settings and loading their language happen before any loading
        /// text is shown.
        /// </summary>
        public void LoadLocalSettings() {
            var filePath = GetLocalSettingsFilePath();
            localSettings = TinyUtils.LoadDataFile<ArenaStarPlayerSettings>(filePath);
            if (localSettings == null) {
                localSettings = new ArenaStarPlayerSettings();
            }
            localSettings.ApplySettings();
            TinyLoc.LoadLanguage(localSettings.language, false);
        }

        /// <summary>
        /// The order of steps matters. Settings load first because AutoDetectLanguageCR reads
        /// initialLanguageSelected. The loading screen is shown before the steps that use
        /// ScreenLoading.instance. The server list and static URLs come before login and the
        /// definition download, and LoginCR sets the tutorial flag read at the end.
        /// </summary>
        private IEnumerator LoadingCR() {
            LoadLocalSettings();

            TinyUI.AddOverlayUI<ScreenOverlay>();
            TinyUI.Show<ScreenLoading>(false, true);

            // Removes the purchasing click shield so the loading screen, including its language
            // choice, can take input.
            ScreenOverlay.instance.ShowPurchasingClickShield(false);

            yield return AutoDetectLanguageCR();

            yield return CheckInternetConnectionCR();

            yield return LoginCR();
            
            TinyPlatform.InitBundleCache();
            yield return TinyRes.LoadInBundlesCR((assetBundleType) => {
                // Each finished bundle is reported to the scripted battle tracker by its type
                // name.
                TutorialManager.UpdateScriptedBattleStep("Asset bundle '" + assetBundleType + "' loaded");
            });

            yield return LoadDefsCR();
            // Run after the definitions are loaded, so the overlay can refresh from them.
            ScreenOverlay.instance.RefreshPlayerDataUI();

            TutorialManager.UpdateScriptedBattleStep("Loaded data.tar.gz");
            
            // Warms the pools after definitions load so the first battle spawns fewer new objects.
            CacheUnits();
            
            yield return LoadIAPDefsCR();

            TutorialManager.UpdateScriptedBattleStep("Loaded IAP Shop defs");

            // The flag is set only by InitializeTutorialCR, which LoginCR runs for players with no
            // save data or no account.
            if (_shouldStartTutorial) {
                TutorialManager.StartScriptedBattle();
            } else {
                ShowMainScreen(eMainSelectionType.Home);
            }
        }
        
        private IEnumerator LoadIAPDefsCR() {
            bool iapInitialized = false;
            string errorMessage = string.Empty;

            try {
                // Both the success and failure callbacks set iapInitialized, so loading continues
                // either way. If Initialize throws before either callback runs, the catch below
                // sets it too.
                TinyIAP.Initialize(() => {
                    iapInitialized = true;
                }, (error) => {
                    errorMessage = "[IAP] Failed to initialize IAP, error type: " + error;
                    iapInitialized = true;
                });
            } catch (Exception ex) {
                errorMessage = "[TinyIAP] Exception: " + ex;
                Debug.Log(errorMessage);
                iapInitialized = true;
            }

            // Waits until one of the three paths above sets the flag; the error message is kept
            // only locally.
            yield return new WaitWhile(() => !iapInitialized);
        }

        /// <summary>
        /// Prewarms the avatar caches by taking 2 engines and 20 units and then returning them all.
        /// When the caches start empty, each take spawns a new pooled instance, so the caches end
        /// with 2 and 20 inactive objects. It then asks TinyCmp and Game to preload the given
        /// number of UI components and effect prefabs.
        /// </summary>
        private void CacheUnits() {
            var engines = new List<EngineAvatar>();
            for (int i = 0, count = 2; i < count; i++) {
                engines.Add(GetCachedEngine());
            }
            for (int i = 0, count = engines.Count; i < count; i++) {
                ReturnEngineToCache(engines[i]);
            }
            var units = new List<UnitAvatar>();
            for (int i = 0, count = 20; i < count; i++) {
                units.Add(GetCachedUnit());
            }
            for (int i = 0, count = units.Count; i < count; i++) {
                ReturnUnitToCache(units[i]);
            }

            TinyCmp.PreloadTinyCmps(() => CmpChestPip.Spawn(null, null, Vector2.zero, null, null, Color.white, null), 30);
            TinyCmp.PreloadTinyCmps(() => CmpText.Spawn(TinyUI.uiOverlayT, Vector2.zero, null, null), 2);
            TinyCmp.PreloadTinyCmps(() => CmpKOStar.Spawn(null, null, Vector2.zero, null), 1);
            TinyCmp.PreloadTinyCmps(() => CmpHpBar.Spawn(null), 3);
            TinyCmp.PreloadTinyCmps(() => CmpDamage.Spawn(null, null, null, 0, Color.white, 1, string.Empty), 4);
            Game.PreloadPrefabEffect(ePrefabEffectType.Revive, 1);
            Game.PreloadPrefabEffect(ePrefabEffectType.Death, 1);
            Game.PreloadPrefabEffect(ePrefabEffectType.RankUp, 1);
            Game.PreloadPrefabEffect(ePrefabEffectType.Engine, 1);
            Game.PreloadPrefabEffect(ePrefabEffectType.EngineExplosion, 1);
            Game.PreloadPrefabEffect(ePrefabEffectType.Explosion_Small, 2);
            Game.PreloadPrefabEffect(ePrefabEffectType.Explosion_Medium, 2);
            Game.PreloadPrefabEffect(ePrefabEffectType.Explosion_Large, 2);
            Game.PreloadPrefabEffect(ePrefabEffectType.SmallScorchEffect, 2);
            Game.PreloadPrefabEffect(ePrefabEffectType.MediumScorchEffect, 2);
        }

        /// <summary>
        /// Reuses the oldest cached engine if there is one; otherwise it spawns a new one from the
        /// prefab through the object pool. A cached engine comes back in the inactive state that
        /// ReturnEngineToCache left it in.
        /// </summary>
        public EngineAvatar GetCachedEngine() {
            EngineAvatar engine = null;
            if (_cachedEngines.Count > 0) {
                engine = _cachedEngines[0];
                _cachedEngines.RemoveAt(0);
            } else {
                engine = TinyObjectPooling.Spawn(enginePrefab.gameObject).GetComponent<EngineAvatar>();
            }

            return engine;
        }

        /// <summary>
        /// Deactivates the engine and queues it for reuse rather than destroying it.
        /// </summary>
        public void ReturnEngineToCache(EngineAvatar engine) {
            engine.SetActive(false);

            _cachedEngines.Add(engine);
        }

        /// <summary>
        /// Same policy as GetCachedEngine: reuse from the front of the cache, or spawn from the
        /// unit prefab when the cache is empty.
        /// </summary>
        public UnitAvatar GetCachedUnit() {
            UnitAvatar unit = null;
            if (_cachedUnits.Count > 0) {
                unit = _cachedUnits[0];
                _cachedUnits.RemoveAt(0);
            } else {
                unit = TinyObjectPooling.Spawn(unitPrefab.gameObject).GetComponent<UnitAvatar>();
            }

            return unit;
        }

        /// <summary>
        /// Deactivates the unit and appends it to the cache for later reuse.
        /// </summary>
        public void ReturnUnitToCache(UnitAvatar unit) {
            unit.SetActive(false);

            _cachedUnits.Add(unit);
        }
        
        /// <summary>
        /// On first launch it asks the loading screen to detect or choose a language and waits for
        /// its languageSelected flag. Later launches only show the loading labels.
        /// </summary>
        private IEnumerator AutoDetectLanguageCR() {
            ScreenLoading loadingScreen = ScreenLoading.instance;
            if (!localSettings.initialLanguageSelected) {
                // not get language from device
                loadingScreen.DetectLanguage();
                yield return new WaitWhile(() => !loadingScreen.languageSelected);
            } else {
                // already get language from device
                loadingScreen.ShowLoadingLabels(true);
            }
            yield return null;
        }
        
        /// <summary>
        /// Repeats the version check until it succeeds; after each failure it shows a retry popup
        /// and waits for the button before trying again. It then fetches the server list, stores
        /// the matchmaking servers and static data URLs, and starts the lobby ping.
        /// </summary>
        private IEnumerator CheckInternetConnectionCR() {
            ScreenLoading loadingScreen = ScreenLoading.instance;
            loadingScreen.SetLoadingMessage(TinyLoc.GetText("ui_loading_checking_connection"));
            bool connectedToInternet = false;
            while (!connectedToInternet) {
                // Reset on every attempt so that a previous attempt's result cannot end the wait
                // early.
                bool checkingConnection = true;
                bool connectionError = false;
                TinyApiServer.CheckVersion((jsonData) => {
                    checkingConnection = false;
                    connectedToInternet = true;
                }, (errorText) => {
                    checkingConnection = false;
                    connectionError = true;
                });

                // The success and error callbacks both clear checkingConnection, so this wait ends
                // on either outcome.
                yield return new WaitWhile(() => checkingConnection);

                if (connectionError) {
                    bool retryClicked = false;
                    QueuePopupDialogue(new PopupDialogueContent{
                        title = TinyLoc.GetText("ui_initial_connection_error_title"),
                        message = TinyLoc.GetText("ui_initial_connection_error_message"),
                        buttonText = TinyLoc.GetText("ui_common_retry"),
                        buttonCallback = () => retryClicked = true
                    });
                    // The loop retries only after the player presses retry.
                    yield return new WaitWhile(() => !retryClicked);
                }
            }

            bool waitingForServerList = true;
            TinyApiServer.SendRequest("game/getServers", new BaseServerRequest(), (jsonData) => {
                GetServerListResponse response = JsonUtility.FromJson<GetServerListResponse>(jsonData);
                matchMakingServers = new List<ServerSettings>(response.serverData.matchMakingServers);
                TinyApiServer.SetStaticUrls(response.serverData.staticUrls);

                // Starting the ping here lets it run during the rest of loading; ConnectToServer
                // waits for it later.
                FindBestLobbyServer();
                waitingForServerList = false;
            });
            yield return new WaitWhile(() => waitingForServerList);
        }
        
        private IEnumerator LoadDefsCR() {
            ScreenLoading loadingScreen = ScreenLoading.instance;
            loadingScreen.SetLoadingMessage(TinyLoc.GetText("ui_loading_downloading_defs"));
            
            // In the editor, definitions come from the local defs folder; builds download them.
            if (Application.isEditor) {
                EditorLoadDefsFromDisk();
            } else {
                yield return LoadDefsFromServer();
            }

            yield return null;
        }

        /// <summary>
        /// Reads every .json file under the defs folder two levels above the data path and keys it
        /// by its relative path without the extension. For example, defPath + "units/minions.json"
        /// becomes the key "units/minions". Backslashes are first turned into slashes so the
        /// forward-slash defPath prefix can be stripped.
        /// </summary>
        public static void EditorLoadDefsFromDisk() {
            Dictionary<string,string> fileStringMap = new Dictionary<string,string>();
            string defPath = Application.dataPath + "/../../server/defs/";
            var allFiles = Directory.GetFiles(defPath, "*", SearchOption.AllDirectories);
            for (int i = 0; i < allFiles.Length; i++) {
                var path = allFiles[i];
                path = Regex.Replace(path, @"\\", @"/");
                if (path.EndsWith(".json")) {
                    string fileContents = File.ReadAllText(path);
                    // Replace removes every ".json" in the path, not only the extension.
                    string cleanFileName = path.Replace(".json", string.Empty);
                    cleanFileName = cleanFileName.Replace(defPath, string.Empty);
                    fileStringMap[cleanFileName] = fileContents;
                }
            }
            LoadJSONDefs(fileStringMap);
        }

        /// <summary>
        /// Downloads data.tar.gz from the current static URL and moves to the next URL after each
        /// failed request. When no URLs remain, it logs and returns without loading definitions.
        /// </summary>
        private IEnumerator LoadDefsFromServer() {
            bool downloadedData = false;
            WWW defDataRequest = null;
            while (!downloadedData) {
                string baseUrl = TinyApiServer.CurrentStaticDataUrl;
                // An empty current URL means the list from getServers is exhausted or was never
                // set.
                if (baseUrl.IsNullOrEmpty()) {
                    Debug.LogError("[LoadDefsFromServer] ==> Ran out of static URLs");
                    yield break;
                }
                string url = baseUrl + "/data.tar.gz";
                defDataRequest = new WWW(url);

                // Polls once per frame until the request finishes, whether it succeeded or failed.
                yield return new WaitWhile(() => !defDataRequest.isDone);

                if (!defDataRequest.error.IsNullOrEmpty()) {
                    if (!TinyApiServer.NextStaticURL()) {
                        Debug.LogError("[LoadDefsFromServer] ==> Ran out of static URLs");
                        yield break;
                    }
                } else {
                    downloadedData = true;
                }
            }
            
            Dictionary<string, string> jsonFileContentByName = ReadDataFromTarGzFile(defDataRequest.bytes);
            LoadJSONDefs(jsonFileContentByName);
        }

        /// <summary>
        /// Decompresses the gzip stream, walks the tar entries, and reads each entry's bytes as
        /// text. Only entries whose names contain ".json" are kept, keyed by name without it; for
        /// example, "defs/units.json" becomes "defs/units". If two entries map to the same key, the
        /// later one wins.
        /// </summary>
        private static Dictionary<string, string> ReadDataFromTarGzFile(byte[] data) {
            Dictionary<string, string> jsonFileContentByName = new Dictionary<string, string>();
            using (MemoryStream memoryStream = new MemoryStream(data)) {
                using (GZipInputStream gzipStream = new GZipInputStream(memoryStream)) {
                    using (TarInputStream tarStream = new TarInputStream(gzipStream)) {
                        TarEntry entry = tarStream.GetNextEntry();
                        while (entry != null) {
                            using (MemoryStream entryStream = new MemoryStream()) {
                                int count = (int)entry.Size;
                                byte[] bytes = new byte[count];
                                tarStream.Read(bytes, 0, count);
                                entryStream.Write(bytes, 0, count);
                                StreamReader reader = new StreamReader(entryStream);
                                // Rewinds after writing so the reader starts at the first byte of
                                // the entry.
                                entryStream.Position = 0;
                                string jsonString = reader.ReadToEnd();
                                if (entry.Name.Contains(".json")) {
                                    string cleanFileName = entry.Name.Replace(".json", string.Empty);
                                    jsonFileContentByName[cleanFileName] = jsonString;
                                }
                            }

                            entry = tarStream.GetNextEntry();
                        }
                    }
                }
            }

            return jsonFileContentByName;
        }

        /// <summary>
        /// Each DefManager field is filled by TinyDefinition.LoadJSONFile, which picks its file out
        /// of the map by the requested type. The initialized flag is set only after every field has
        /// been assigned.
        /// </summary>
        private static void LoadJSONDefs(Dictionary<string, string> jsonFileContentByName) {
            DefManager.localNotifDefs = TinyDefinition.LoadJSONFile<TinyLocalNotifDataFile>(jsonFileContentByName);
            DefManager.teamFighterData = TinyDefinition.LoadJSONFile<TeamFighterDataFile>(jsonFileContentByName);
            DefManager.minionData = TinyDefinition.LoadJSONFile<MinionDataFile>(jsonFileContentByName);
            DefManager.manakinData = TinyDefinition.LoadJSONFile<ManakinDataFile>(jsonFileContentByName);
            DefManager.princessData = TinyDefinition.LoadJSONFile<PrincessDataFile>(jsonFileContentByName);
            DefManager.abilityData = TinyDefinition.LoadJSONFile<AbilityDataFile>(jsonFileContentByName);
            DefManager.arenaDefs = TinyDefinition.LoadJSONFile<ArenaDataFile>(jsonFileContentByName);
            DefManager.engineData = TinyDefinition.LoadJSONFile<EngineDataFile>(jsonFileContentByName);
            DefManager.projectileData = TinyDefinition.LoadJSONFile<ProjectileDataFile>(jsonFileContentByName);
            DefManager.propData = TinyDefinition.LoadJSONFile<PropDataFile>(jsonFileContentByName);
            DefManager.statusEffectData = TinyDefinition.LoadJSONFile<StatusEffectDataFile>(jsonFileContentByName);
            DefManager.chestDataFile = TinyDefinition.LoadJSONFile<ChestDataFile>(jsonFileContentByName);
            DefManager.spineAnimationDataFile = TinyDefinition.LoadJSONFile<ProcessedSpineAnimationDataFile>(jsonFileContentByName);
            DefManager.globalGameDefs = TinyDefinition.LoadJSONFile<GlobalGameDefs>(jsonFileContentByName);
            DefManager.battleDefsFile = TinyDefinition.LoadJSONFile<BattleDefsFile>(jsonFileContentByName);
            DefManager.shopDefsFile = TinyDefinition.LoadJSONFile<ShopDefsFile>(jsonFileContentByName);
            DefManager.unitProgressionFile = TinyDefinition.LoadJSONFile<UnitProgressionsFile>(jsonFileContentByName);
            DefManager.cardDataFile = TinyDefinition.LoadJSONFile<CardDataFile>(jsonFileContentByName);
            DefManager.aiDataFile = TinyDefinition.LoadJSONFile<AIDataFile>(jsonFileContentByName);
            DefManager.newsDataFile = TinyDefinition.LoadJSONFile<NewsDataFile>(jsonFileContentByName);
            DefManager.questDataFile = TinyDefinition.LoadJSONFile<QuestDataFile>(jsonFileContentByName);
            DefManager.achievementDataFile = TinyDefinition.LoadJSONFile<AchievementDataFile>(jsonFileContentByName);
            DefManager.emoteDataFile = TinyDefinition.LoadJSONFile<EmoteDataFile>(jsonFileContentByName);
            DefManager.spellDataFile = TinyDefinition.LoadJSONFile<SpellDataFile>(jsonFileContentByName);
            DefManager.skinDataFile = TinyDefinition.LoadJSONFile<SkinDataFile>(jsonFileContentByName);
            // The overlay may not exist when this static method runs before the UI is set up.
            if (ScreenOverlay.instance != null) {
                ScreenOverlay.instance.CheckNewNotifs();
            }

            DefManager.initialized = true;
        }

        /// <summary>
        /// If there is no save data, or the save is linked, it waits for the social login. With no
        /// save data and a social id, it asks the server for an account linked to that id. A valid
        /// account becomes a new save file plus player data and skips the normal Login; otherwise
        /// the account is marked for linking. Finally, a missing save starts the tutorial, and
        /// otherwise Login loads the player, falling back to the tutorial when it returns no data.
        /// </summary>
        private IEnumerator LoginCR() {
            ScreenLoading loadingScreen = ScreenLoading.instance;
            loadingScreen.SetLoadingMessage(TinyLoc.GetText("ui_loading_loading_account"));
            TinyPlatform.Initialize();
            bool justLinkedAccount = false;
            
            //Start trying to get social platform login here
            if (TinyPlatform.saveData == null || TinyPlatform.saveData.linked) {
                bool socialAuthDone = false;
                TinyPlatform.SocialLogin(() => socialAuthDone = true);
                while (!socialAuthDone) yield return null;
                
                // A non-empty platform id is taken to mean the social login succeeded.
                bool isLoggedIntoSocialAccount = !TinyPlatform.GetPlatformId().IsNullOrEmpty();

                if (TinyPlatform.saveData == null && isLoggedIntoSocialAccount) {
                    bool doneCheckingForLinkedAccount = false;
                    PlayerClientData linkedPlayerClientData = null;
                    string linkedGuid = string.Empty;
                    TinyPlatform.CheckForAccount((pcd, guid) => {
                        linkedPlayerClientData = pcd;
                        linkedGuid = guid;
                        doneCheckingForLinkedAccount = true;
                    });

                    while (!doneCheckingForLinkedAccount) {
                        yield return null;
                    }

                    // Needs a positive player id and a non-empty guid; anything less counts as no
                    // linked account.
                    if (linkedPlayerClientData != null && linkedPlayerClientData.id > 0 && !linkedGuid.IsNullOrEmpty()) {
                        TinyPlatform.CreateNewSaveFile(linkedGuid, true);
                        InitializePlayerData(linkedPlayerClientData);
                        justLinkedAccount = true;
                    } else {
                        shouldLinkNewAccount = true;
                    }
                } else {
                    shouldLinkNewAccount = false;
                }
            }
            
            if (TinyPlatform.saveData == null) {
                yield return InitializeTutorialCR();
            } else if (!justLinkedAccount) {
                
                bool doneLoadingAccount = false;
                bool shouldStartTutorial = false;
                TinyPlatform.Login((pcd) => {
                    doneLoadingAccount = true;
                    if (pcd != null) {
                        InitializePlayerData(pcd);
                    } else {
                        shouldStartTutorial = true;
                    }
                });
                while (!doneLoadingAccount) {
                    yield return null;
                }
                if (shouldStartTutorial) {
                    yield return InitializeTutorialCR();
                }
            }
        }

        /// <summary>
        /// Asks the server to start a tutorial, stores the returned tracking id and sets
        /// _shouldStartTutorial. It waits until the success callback runs.
        /// </summary>
        private IEnumerator InitializeTutorialCR() {
            bool gotTutorialTrackingId = false;
            TutorialManager.StartTutorialRequest request = new TutorialManager.StartTutorialRequest();
            TinyApiServer.SendRequest("game/startTutorial", request, (jsonResponse) => {
                TutorialManager.StartTutorialResponse response = JsonUtility.FromJson<TutorialManager.StartTutorialResponse>(jsonResponse);
                TutorialManager.SetTutorialTrackingId(response.tutorialId);
                gotTutorialTrackingId = true;
                _shouldStartTutorial = true;
            },
            null);
            
            while (!gotTutorialTrackingId) {
                yield return null;
            }
        }
        
        /// <summary>
        /// Gives the API layer the player's id and token, initializes the player manager, then
        /// adopts the server's settings. The enableShowPing and tipData values are copied over from
        /// the local settings, so localSettings must already be loaded. The merged settings are
        /// applied and written to disk.
        /// </summary>
        private void InitializePlayerData(PlayerClientData pcd) {
            TinyApiServer.SetPlayerIdAndToken(pcd.id, pcd.authToken);
            PlayerManager.Initialize(pcd);
            bool enableShowPing = localSettings.enableShowPing;
            TipData data = localSettings.tipData;
            localSettings = pcd.settings;
            localSettings.enableShowPing = enableShowPing;
            localSettings.tipData = data;
            localSettings.ApplySettings();
            SaveSettingsLocally();
        }
        
        /// <summary>
        /// Ends the loading animation, marks the app as on the main screen and opens the chosen
        /// tab. New-offer popups are held back during the scripted battle, during the first-chest
        /// tutorial and while the unlocked-tier display is pending.
        /// </summary>
        public void ShowMainScreen(eMainSelectionType startingScreen) {
            dioramaAnimator.SetBool("LoadingComplete", true);
            _state = ApplicationState.MainScreen;
            ScreenMainContent scrMainContent = new ScreenMainContent {
                startingScreen = startingScreen
            };
            TinyUI.Show<ScreenMain>(true, true, scrMainContent);
            
            CheckForFirstChestTutorial();

            if (!TutorialManager.InScriptedBattle && !TutorialManager.InFirstChestOpen && !PlayerManager.persistentDeviceData.showUnlockedTier) {
                CheckForNewOffers();
            }
        }
        
        /// <summary>
        /// Runs only in the training arena, after exactly one training win, and only if the
        /// first-chest tutorial is not already running. It starts that tutorial for the first home
        /// slot holding a server-side chest (positive id) of definition 8 that can be started.
        /// </summary>
        private void CheckForFirstChestTutorial() {
            if (PlayerManager.InTrainingArena && !TutorialManager.InFirstChestOpen && PlayerManager.playerData.trainingBattlesWon == 1) {
                for (int i = 0; i < InnerScreenHome.instance.chestSlots.Count; i++) {
                    CmpChestSlot slot = InnerScreenHome.instance.chestSlots[i];
                    if (slot.chest != null) {
                        if (slot.chest.chestDefId == 8
                            && slot.chest.id > 0
                            && slot.chest.CurrentState == ChestState.CanStart
                           ) {
                            TutorialManager.StartFirstChestOpening();
                            break;
                        }
                    }
                }
            }
        }

        public void CheckForNewOffers() {
            MonoBehaviorUtility.StartCR(CheckForNewOffersCR());
        }

        /// <summary>
        /// Blocks clicks until any screen transition ends. It then collects offers flagged as new
        /// tier bundles, clearing the flag so each is shown once. If any of them is re-presented,
        /// an explanatory dialog plays first, and then one popup per new offer is queued.
        /// </summary>
        private IEnumerator CheckForNewOffersCR() {
            ScreenOverlay.instance.EnableTutorialClickShield(true);
            while (ScreenOverlay.instance.inScreenTransition) {
                yield return null;
            }
            ScreenOverlay.instance.EnableTutorialClickShield(false);

            var offers = PlayerManager.offerData.GetList();
            var newOffers = new List<PlayerOfferData>();
            bool representedOffers = false;
            for (int i = 0; i < offers.Count; i++) {
                PlayerOfferData offer = offers[i];

                if (offer.newTierBundle) {
                    offer.newTierBundle = false;
                    newOffers.Add(offer);
                    if (offer.represent) {
                        representedOffers = true;
                    }
                }
            }

            if (representedOffers) {
                yield return TutorialManager.WaitForDialogCR(new List<DialogData> {
                    new DialogData("dialog_represent_offer"),
                }, false);
            }

            for (int i = 0; i < newOffers.Count; i++) {
                PlayerOfferData offer = newOffers[i];
                var content = new PopupNewTierBundleContent {
                    offerDef = TinyDefinition.LookupDefinition<IAPOfferDef>(offer.offerId),
                    playerOfferData = offer
                };
                TinyUI.Queue<PopupNewTierBundle>(true, content);
            }
        }

        //used for when a battle transition is happening
        public void MakeManagementCameraMainCamera() {
            battleCamera.gameObject.tag = "Untagged";
            if (ScreenMain.managementCamera != null) {
                ScreenMain.managementCamera.gameObject.tag = "MainCamera";
            }
        }

        /// <summary>
        /// Inverse of MakeManagementCameraMainCamera, used when a battle loads.
        /// </summary>
        public void MakeBattleCameraMainCamera() {
            battleCamera.gameObject.tag = "MainCamera";
            if (ScreenMain.managementCamera != null) {
                ScreenMain.managementCamera.gameObject.tag = "Untagged";
            }
        }

        /// <summary>
        /// Ignored during screen transitions, while the level-up screen is showing, and outside the
        /// main screen.
        /// </summary>
        public static void ShowPlayerProfile() {
            if (ScreenOverlay.instance.inScreenTransition || TinyUI.TransitionInProgress() || TinyUI.IsShowingUI<ScreenLevelUp>()) return;
            if (_state == ApplicationState.MainScreen) {
                TinyUI.Show<PopupProfile>();
            }
        }

        /// <summary>
        /// Same guards as ShowPlayerProfile.
        /// </summary>
        public static void ShowOptions() {
            if (ScreenOverlay.instance.inScreenTransition || TinyUI.TransitionInProgress() || TinyUI.IsShowingUI<ScreenLevelUp>()) return;
            if (_state == ApplicationState.MainScreen) {
                TinyUI.Show<PopupOptions>();
            }
        }

        /// <summary>
        /// Same guards, but the news popup is queued behind any open popups instead of being shown
        /// directly.
        /// </summary>
        public static void ShowNews() {
            if (ScreenOverlay.instance.inScreenTransition || TinyUI.TransitionInProgress() || TinyUI.IsShowingUI<ScreenLevelUp>()) return;
            if (_state == ApplicationState.MainScreen) {
                TinyUI.Queue<PopupDevNews>(true); 
            }
        }

        public static void QueuePopupDialogue(PopupDialogueContent content) {
            TinyUI.Queue<PopupDialogue>(true, content);
        }

        public static void QueuePopupConfirm(YesNoContent content) {
            TinyUI.Queue<PopupConfirmChoice>(true, content);
        }

        /// <summary>
        /// Runs the action only when the player can afford the amount; otherwise it does nothing.
        /// </summary>
        public static void HardCurrencySpendInterrupt(long amount, Action doIfYes) {
            if (PlayerManager.CanAffordHardCurrencyCost(amount)) {
                doIfYes();
            }
        }

        /// <summary>
        /// Drives every frame for the UI, audio, particles, the server connection, the current
        /// battle and the scripted tutorial. The frame delta is shared through
        /// MonoBehaviorUtility.dt for code that reads it from there.
        /// </summary>
        public void Update() {
            float dt = Time.deltaTime;
            TinyUI.Tick(dt);
            TinyAudio.Tick(dt);
            CmpParticleEffect.TickCurrent(dt);
            MonoBehaviorUtility.dt = dt;

            // No lower bound: the timer keeps dropping until a focus event resets it.
            _syncServerTime -= dt;

            if (serverConnection != null) {
                serverConnection.Tick(dt);
            }

            if (_game != null) {
                _game.Tick(dt);
            }

            //If there's a scripted battle going, make sure it's ticking along
            if (TutorialManager.Instance != null) {
                TutorialManager.Instance.Tick(dt);
            }
        }

        /// <summary>
        /// Fades only when the requested state differs from showingDiorama. The fade starts from
        /// the renderers' current alpha, so a fade interrupted halfway resumes from there; for
        /// example, it goes from 0.5 to 1 over 0.4 seconds. It needs instance to be set.
        /// </summary>
        public static void EnableDiorama(bool currentStatus) {
            if (showingDiorama && !currentStatus) {
                showingDiorama = false;
                GAME.RunCR(TinyCR.Fade((alpha) => {
                    instance.SetDioramaAlpha(alpha);
                }, instance.dioramaRenderers.currentAlpha, 0, DIORAMA_FADE_TIME, TinyUI.curves.fastToSlow));
            }
            else if (!showingDiorama && currentStatus) {
                showingDiorama = true;
                GAME.RunCR(TinyCR.Fade((alpha) => {
                    instance.SetDioramaAlpha(alpha);
                }, instance.dioramaRenderers.currentAlpha, 1, DIORAMA_FADE_TIME, TinyUI.curves.fastToSlow));
            }
        }

        public void SetDioramaAlpha(float alpha) {
            dioramaRenderers.SetAlpha(alpha);
        }

        public static void JoinRandomRoom(int arenaId) {
        }

        public static void JoinOrCreateRoom(string roomName, int arenaId) {
        }

        /// <summary>
        /// Cancels matchmaking in the way the current connection state needs: a leave message, a
        /// cancelled ping, or leaving the join. Any other state is left alone. The connection must
        /// exist.
        /// </summary>
        public void LeaveMatchMaking() {
            if (serverConnection.state is ConnectToMatchServerState) {
                ConnectToMatchServerState state = serverConnection.state as ConnectToMatchServerState;
                state.SendLeaveMatchMaking();
            } else if (serverConnection.state is PingServersState) {
                PingServersState state = serverConnection.state as PingServersState;
                state.CancelPing();
            } else if (serverConnection.state is JoinMultiServerState) {
                JoinMultiServerState state = serverConnection.state as JoinMultiServerState;
                state.OnLeaveJoin();
            }
        }

        public void SuccessfullyLeftMatchMaking() {
            _state = ApplicationState.MainScreen;
        }
        
        /// <summary>
        /// Debounces team saves: each call cancels the pending one and starts a new one-second
        /// timer. Rapid edits therefore send one request, holding the team as it is when the timer
        /// ends.
        /// </summary>
        public static void SaveCurrentTeam() {
            if (teamSaveCR != null) {
                MonoBehaviorUtility.StopCR(teamSaveCR);
                teamSaveCR = null;
            }
            
            teamSaveCR = MonoBehaviorUtility.StartCR(SaveCurrentTeamCR());
        }

        private static IEnumerator SaveCurrentTeamCR() {
            // Real-time wait, so the delay is not affected by Time.timeScale.
            yield return new WaitForSecondsRealtime(1f);
            TeamInst currentTeam = PlayerManager.CurrentTeam;
            PlayerDataMediator.UpdateTeamInstRequest(currentTeam);
        }

        /// <summary>
        /// Writes the current localSettings to settings.dat under the persistent data path.
        /// </summary>
        public static void SaveSettingsLocally() {
            var filePath = GetLocalSettingsFilePath();
            TinyUtils.SaveDataFile(filePath, localSettings, false);
        }

        public static string GetLocalSettingsFilePath() {
            return Application.persistentDataPath + "/settings.dat";
        }

        public static string GetDevicePersistentDataPath() {
            return Application.persistentDataPath + "/newFlags.dat";
        }
        
        /// <summary>
        /// Debounces the settings upload in the same way as SaveCurrentTeam, with a five-second
        /// window.
        /// </summary>
        public static void QueueSaveSettingsToServer() {
            if (_saveSettingsToServerCR != null) {
                MonoBehaviorUtility.StopCR(_saveSettingsToServerCR);
                _saveSettingsToServerCR = null;
            }

            _saveSettingsToServerCR = MonoBehaviorUtility.StartCR(SaveSettingsToServerCR());
        }

        /// <summary>
        /// Reads localSettings only when the timer ends, so the latest values are sent. The side
        /// preference comes from PlayerManager, and the language enum is sent as its integer value.
        /// No response callback is given.
        /// </summary>
        private static IEnumerator SaveSettingsToServerCR() {
            yield return new WaitForSecondsRealtime(5f);

            ArenaStarPlayerSettings settings = localSettings;
            var data = new SaveSettingsRequestData {
                musicEnabled = settings.musicEnabled,
                soundEnabled = settings.soundEnabled,
                preferLeftSide = PlayerManager.PreferLeftSide(),
                enableTapFx = settings.enableTapFx,
                notificationsDisabled = settings.notificationsDisabled,
                initialLanguageSelected = settings.initialLanguageSelected,
                language = (int)settings.language
            };

            TinyApiServer.SendRequest("player/saveSettings", data, null);
        }

        /// <summary>
        /// Accessing renderer.material gives the renderer its own material instance, so the tint
        /// changes this renderer only. The change is made only in play mode.
        /// </summary>
        public static void SetRendererTintColor(Renderer renderer, Color c) {
            if (Application.isPlaying) {
                renderer.material.SetColor("_TintColor", c);
            }
        }

        /// <summary>
        /// Builds the battle from the join response but does not start it; LoadGame does that
        /// later.
        /// </summary>
        public void OnJoinedRoom(NetMultiJoinRoomResponse msg) {
            _game = new Game(serverConnection, msg);
            SetGameReferences(_game);
        }
        
        /// <summary>
        /// Used by both real and mock games, so each game gets the same prefabs and definition.
        /// </summary>
        public void SetGameReferences(Game game) {
            game.tutorialUnitPrefab = tutorialUnitPrefab;
            game.unitPrefab = unitPrefab;
            game.enginePrefab = enginePrefab;
            game.arenaPrefab = arenaPrefab;
            game.projectilePrefab = projectilePrefab;
            game.propPrefab = propPrefab;
            game.gameDef = GameDefinition;
        }
        
        public static void OnRewardReceived(OpenChestData[] data, eMainSelectionType mainScreenTab) {
            ScreenOverlay.instance.ShowRewards(data, mainScreenTab);
        }

        /// <summary>
        /// A null array is treated as a failed chest action: it is logged and the home screen is
        /// told, and stored chests stay unchanged.
        /// </summary>
        public static void ChestsUpdated(ChestInst[] chests) {
            if (chests != null) {
                PlayerManager.SetChests(chests);
                InnerScreenHome.instance.UpdateChests();
            } else {
                Debug.LogError("Chests returned from server was null");
                InnerScreenHome.instance.ChestActionFailed();
            }
        }

        /// <summary>
        /// Needs a game created by OnJoinedRoom. It loads the battle, marks the state InBattle,
        /// hides the diorama and management arena, moves the MainCamera tag to the battle camera
        /// and opens the game screen.
        /// </summary>
        public void LoadGame() {
            _game.Load();
            _state = ApplicationState.InBattle;
            
            EnableDiorama(false);
            ScreenMain.ShowManagementArenaAndUnits(false);
            MakeBattleCameraMainCamera();
            
            ScreenGameContent scrGameContent = new ScreenGameContent {
                game = _game
            };
            TinyUI.Show<ScreenGame>(true, true, scrGameContent);
        }

        /// <summary>
        /// Releases the battle if there is one, then always restores the management arena and
        /// camera, so it can also be called without a game.
        /// </summary>
        public void CleanupGame() {
            if (_game != null) {
                _game.Cleanup();
                _game = null;
            }
            
            ScreenMain.UpdateManagementArena();
            ScreenMain.ShowManagementArenaAndUnits(true);
            MakeManagementCameraMainCamera();
        }

        public void SendClientLoaded() {
            if (_game != null) {
                _game.SendClientLoaded();
            }
        }

        /// <summary>
        /// Coming to the foreground reinitializes notifications; going to the background schedules
        /// the closing notifications. On gaining focus, a time sync is sent at most once per 15
        /// seconds of counted frame time, and only for a logged-in player.
        /// </summary>
        void OnApplicationFocus(bool hasFocus) {
            if (hasFocus) {
                // app coming foreground
                TinyLocalNotifManager.Init(this, 12);
            }
            else {
                // app going background
                TinyLocalNotifManager.SetClosingNotifications();
            }

            if (hasFocus && _syncServerTime <= 0 && PlayerManager.PlayerId > 0) {
                _syncServerTime = 15.0f;

                AuthenticatedServerRequest request = new AuthenticatedServerRequest();
                TinyApiServer.SendRequest("game/timeSync", request, (json) => { });
            }
        }

        #region BATTLE MOCK DATA

        /// <summary>
        /// Builds placeholder button data with each button's slot index equal to its position in
        /// defIds, not usable and with no cooldown.
        /// </summary>
        public static List<PrincessAbilityButtonData> CreateFakeAbilityButtonsData(int[] defIds) {
            List<PrincessAbilityButtonData> abilityButtons = new List<PrincessAbilityButtonData>();
            for (int i = 0; i < defIds.Length; i++) {
                PrincessAbilityButtonData data = new PrincessAbilityButtonData {
                    abilityDefId = defIds[i],
                    canUse = false,
                    cooldown = 0,
                    elapsed = 0,
                    lerpDelta = 0,
                    lerping = false,
                    nextCooldown = 0,
                    slotIndex = i
                };
                abilityButtons.Add(data);
            }

            return abilityButtons;
        }

        /// <summary>
        /// Same pattern for card buttons: the slot index is the array position, and each button is
        /// unusable with no cooldown.
        /// </summary>
        public static List<ArenaStarCardButtonData> CreateFakeCardButtonsData(int[] defIds) {
            List<ArenaStarCardButtonData> cardButtons = new List<ArenaStarCardButtonData>();
            for (int i = 0; i < defIds.Length; i++) {
                ArenaStarCardButtonData data = new ArenaStarCardButtonData {
                    canUse = false,
                    cooldown = 0,
                    slotIndex = i,
                    cardDefId = defIds[i]
                };
                cardButtons.Add(data);
            }

            return cardButtons;
        }

        /// <summary>
        /// One card instance per definition id, in order.
        /// </summary>
        public static List<CardInst> CreateFakeEquippedCards(int[] defIds) {
            List<CardInst> equippedCards = new List<CardInst>();
            for (int i = 0; i < defIds.Length; i++) {
                equippedCards.Add(new CardInst(defIds[i]));
            }

            return equippedCards;
        }

        public static PrincessPlayerData CreateFakePlayerData(uint playerId, string name, int team, uint playerLevel, int profileIconId, ulong trophies, CardInst heroCard,
            CardInst engineCard, List<CardInst> equippedCards, List<ArenaStarCardButtonData> teamFighterButtons,
            List<PrincessAbilityButtonData> abilityButtons) {
            // Reads the player definition from DefManager.battleDefsFile, so definitions must be
            // loaded. The player starts with no mana or XP, three hero lives and no next card
            // (-1).
            PrincessPlayerData data = new PrincessPlayerData(DefManager.battleDefsFile.playerDef) {
                playerId = playerId,
                team = team,
                name = name,
                playerLevel = playerLevel,
                profileIconId = profileIconId,
                trophies = trophies,
                heroCard = heroCard,
                engineCard = engineCard,
                equippedCards = equippedCards,
                cardButtons = teamFighterButtons,
                abilityButtons = abilityButtons,
                playLevelUp = false,
                nextCardDefId = -1,
                nextCardChanged = false,
                mana = 0f,
                xp = 0,
                heroLives = 3
            };

            return data;
        }

        /// <summary>
        /// Serializes two players into a FlatBuffers join-room response and reads it back, so the
        /// Game constructor gets the same input as a real join. Each player data must have at least
        /// 3 card buttons, 3 ability buttons and 6 equipped cards. The game has no connection.
        /// </summary>
        public static Game CreateFakeGame(List<PrincessPlayerData> playerDatasList, int arenaDefId) {
            //Since we need to create this fake serialized object, we're going to reference the raw FlatBuffer functionality
            //and grab the 0 index of those buffer offsets and initialize our actual game with it

            FlatBufferBuilder builder = new FlatBufferBuilder(1024);

            // Exactly two players are encoded; playerDatasList must have at least two entries.
            Offset<PlayerData>[] playerDataObjs = new Offset<PlayerData>[2];
            for (int i = 0; i < 2; i++) {
                PrincessPlayerData arPlayerData = playerDatasList[i];
                // FlatBuffers requires nested objects, vectors and strings to be created before
                // the table that refers to them, so each card and vector is built before
                // CreatePlayerData.
                var heroCard = fb.CardInst.CreateCardInst(builder, arPlayerData.heroCard.cardDefId, arPlayerData.heroCard.level, 0);
                int engineCardInstId = -1;
                var engineCard = fb.CardInst.CreateCardInst(builder, arPlayerData.engineCard.cardDefId, arPlayerData.engineCard.level, 0);
                var cardButtons = new Offset<CardButtonData>[3];
                for (int j = 0; j < 3; j++) {
                    var button = arPlayerData.cardButtons[j];
                    // The slot is taken from the loop index here, while ability buttons below use
                    // their stored slotIndex.
                    cardButtons[j] = CardButtonData.CreateCardButtonData(builder, (sbyte)j, button.cardDefId, button.cooldown);
                }

                var cardButtonsVector = PlayerData.CreateCardButtonsVector(builder, cardButtons);
                var abilityButtons = new Offset<AbilityButtonData>[3];
                for (int j = 0; j < 3; j++) {
                    var button = arPlayerData.abilityButtons[j];
                    abilityButtons[j] = AbilityButtonData.CreateAbilityButtonData(builder, (sbyte)button.slotIndex, button.abilityDefId, button.cooldown,
                        button.canUse);
                }

                var abilityButtonsVector = PlayerData.CreateAbilityButtonsVector(builder, abilityButtons);
                var equippedCards = new Offset<fb.CardInst>[6];
                for (int j = 0; j < 6; j++) {
                    var cardInst = arPlayerData.equippedCards[j];
                    equippedCards[j] = fb.CardInst.CreateCardInst(builder, cardInst.cardDefId, cardInst.level, 0);
                }
                var equippedCardsVector = PlayerData.CreateEquippedCardsVector(builder, equippedCards);

                playerDataObjs[i] = PlayerData.CreatePlayerData(builder, arPlayerData.playerId, (sbyte)arPlayerData.team, builder.CreateString(arPlayerData.name),
                    heroCard, engineCardInstId,
                    engineCard, equippedCardsVector, 0, 0, arPlayerData.profileIconId, arPlayerData.playerLevel,
                    ePlayerType.Player, false, 0, eAIPlayStyleType.None, 0, cardButtonsVector, abilityButtonsVector);
            }

            VectorOffset playerVector = GameData.CreatePlayerDataVector(builder, playerDataObjs);

            Offset<RoomData> roomOffset = RoomData.CreateRoomData(builder, (ushort)arenaDefId, eGameMode.Regular);
            Offset<GameData> gameDataOffset = GameData.CreateGameData(builder, roomOffset, playerVector);
            Offset<NetMultiJoinRoomResponse> joinRoomResponse = NetMultiJoinRoomResponse.CreateNetMultiJoinRoomResponse(builder, gameDataOffset, 0);

            // Marks the join response as the buffer's root so GetRootAsNetMultiJoinRoomResponse
            // can find it.
            builder.Finish(joinRoomResponse.Value);

            NetMultiJoinRoomResponse responseTable = NetMultiJoinRoomResponse.GetRootAsNetMultiJoinRoomResponse(builder.DataBuffer);

            // A null connection, because a mock battle talks to no server.
            Game game = new Game(null, responseTable);
            instance.SetGameReferences(game);
            game.SetVisuallyFlipped(0);

            return game;
        }

        /// <summary>
        /// Produces a stationary unit state: zero velocity, level 0, normal animation speed, no
        /// damage or status effects and no princess targeting.
        /// </summary>
        public static MatchUpdate.Unit CreateFakeUnitUpdate(uint unitId, int team, UnitType unitType, int defId, float health, float maxHealth,
            Vector3 position, eUnitFacingDirection facing, eSpineAnimationType animation) {
            MatchUpdate.Unit unitUpdate = new MatchUpdate.Unit {
                unitId = unitId,
                teamId = team,
                unitType = unitType,
                unitDefID = defId,
                level = 0,
                transmutated = false,
                position = position,
                velocity = Vector3.zero,
                curHealth = health,
                maxHealth = maxHealth,
                damageTaken = 0,
                facing = facing,
                animationId = animation,
                animationTimestamp = 0,
                animationSpeed = 1,
                deathTimestamp = 0.0f,
                timeUntilNextSpawn = 0,
                hitFrame = false,
                teamOnePrincessTarget = false,
                teamTwoPrincessTarget = false,
                statusEffects = new List<MatchUpdate.StatusEffectInst>(),
                princessMovingTowardsDestination = false,
                princessDestination = Vector3.zero
            };

            return unitUpdate;
        }

        #endregion

        /// <summary>
        /// For each reward, chooses a destination, icon, atlas, gradient and pip count, then spawns
        /// pips from start, 0.05 seconds apart. Currency pips number a tenth of the amount, at
        /// least one: 250 gives 25 pips over about 1.2 seconds, and 5 gives 1. Every pip runs
        /// onDeath; the last also runs additionalOnDeath. Reward types without a case get no icon
        /// and spawn nothing.
        /// </summary>
        public static void SpawnVisualRewards(RewardData data, Transform start, int countOverride = -1) {
            for (int i = 0; i < data.rewards.Length; i++) {
                var reward = data.rewards[i];
                var count = reward.amount;
                var icon = string.Empty;
                var atlas = GameDefinition.uiAtlas;
                var rarity = eRarityType.Common;
                var endPos = (Vector2)ScreenMain.instance.teamButton_Transform.position;
                var grad = GameDefinition.GetRarityColorGrad(rarity);
                Action onDeath = null;
                Action additionalOnDeath = null;
                var args = GameDefinition.currencyPipArgs;

                switch (reward.rewardType) {
                case eRewardType.HardCurrency:
                    // Holds the currency display so that each arriving pip's onDeath can count it
                    // up instead of it jumping at once.
                    ScreenOverlay.instance.pauseCurrencyUpdates = true;
                    endPos = ScreenOverlay.instance.hardCurIcon_Transform.position;
                    icon = "Currency_Star_Icon";
                    count = Mathf.Max(1, count / 10);
                    grad = GameDefinition.hardCurrencyGradient;
                    onDeath = () => {
                        ScreenOverlay.instance.CountUpCurrentCurrency();
                        TinyCR.Pop(ScreenOverlay.instance.hardCurIcon_TinyButton.transform);
                        ScreenOverlay.instance.hardCurIcon_TinyButton.TryHighlight(GameDefinition.fullFlashHighlight);
                    };
                    break;
                case eRewardType.SoftCurrency:
                    ScreenOverlay.instance.pauseCurrencyUpdates = true;
                    endPos = ScreenOverlay.instance.softCurIcon_Transform.position;
                    icon = "Currency_Coin_Icon";
                    count = Mathf.Max(1, count / 10);
                    grad = GameDefinition.softCurrencyGradient;
                    onDeath = () => {
                        ScreenOverlay.instance.CountUpCurrentCurrency();
                        TinyCR.Pop(ScreenOverlay.instance.softCurIcon_TinyButton.transform);
                        ScreenOverlay.instance.softCurIcon_TinyButton.TryHighlight(GameDefinition.fullFlashHighlight);
                    };
                    break;
                case eRewardType.Card:
                    var cardDef = TinyDefinition.LookupDefinition<CardDef>(reward.defId);
                    icon = cardDef.IconName;
                    rarity = cardDef.rarity;
                    atlas = cardDef.Atlas;
                    grad = GameDefinition.GetRarityColorGrad(rarity);
                    var button = ScreenMain.instance.GetNavButton(eMainSelectionType.Team);
                    onDeath = () => {
                        TinyCR.Pop(button.button.transform);
                        button.button.TryHighlight(GameDefinition.fullFlashHighlight);
                    };
                    additionalOnDeath = () => {
                        // The count captured here is this reward's final pip count, which becomes
                        // countOverride when one is given.
                        ScreenOverlay.instance.ShowScrollingText("+" + count + " " + cardDef.Name, endPos);
                    };
                    args = GameDefinition.cardPipArgs;
                    break;
                }

                // Only card rewards change rarity, so only epic or legendary cards trigger these
                // bursts.
                if (rarity == eRarityType.Epic) {
                    CmpParticleEffect epic = CmpParticleEffect.Spawn(GameDefinition.epicChestExplosion, start.position);
                }

                if (rarity == eRarityType.Legendary) {
                    CmpParticleEffect legendary = CmpParticleEffect.Spawn(GameDefinition.legChestExplosion, start.position);
                }

                // An override replaces the computed count for every reward type; 0 spawns no pips.
                if (countOverride != -1) {
                    count = countOverride;
                }

                if (!icon.IsNullOrEmpty()) {
                    float delay = 0;
                    for (int j = 0; j < count; j++) {
                        // Copies the loop index so each delayed call sees its own value.
                        int index = j;
                        MonoBehaviorUtility.DelayedFunction(() => {
                            CmpChestPip pip = CmpChestPip.Spawn(args, start, endPos, grad, grad, Color.white,
                                index == count - 1 ? onDeath + additionalOnDeath : onDeath, 0.5f,
                                icon, atlas, 1, true, index);
                        }, delay);
                        delay += 0.05f;
                    }
                }
            }
        }

        /// <summary>
        /// Hides the overlay and shows a popup that cannot be closed; its update button opens the
        /// store page and leaves the popup open.
        /// </summary>
        void ITinyApiServerCallbacks.VersionMismatchCallback(string version) {
            GAME.ShowOverlayBits(OverlayElementType.None);
            QueuePopupDialogue(new PopupDialogueContent {
                title = TinyLoc.GetText("ui_api_version_mismatch_title"),
                message = TinyLoc.GetText("ui_api_version_mismatch_message"),
                showButton = true,
                buttonText = TinyLoc.GetText("ui_common_update"),
                buttonCallback = () => {
                    Application.OpenURL("market://details?id=YOUR_APP_PACKAGE_ID");
                },
                showCloseButton = false,
                canCloseWithEscape = false,
                closeAfterClick = false
            });
        }
        
        void ITinyApiServerCallbacks.ServerErrorCallback(SpecialCaseServerResponse specialResponse) {
            if (specialResponse.error) {
                string message = string.Empty;
                if (specialResponse.localizedMessage) {
                    message = TinyLoc.GetText(specialResponse.message);
                } else {
                    message = specialResponse.message;
                }
            }
        }
        
        /// <summary>
        /// Shows a popup with no buttons and no way to close it, after hiding the overlay.
        /// </summary>
        void ITinyApiServerCallbacks.InvalidSessionCallback() {
            GAME.ShowOverlayBits(OverlayElementType.None);
            ArenaStars.QueuePopupDialogue(new PopupDialogueContent { 
                title = TinyLoc.GetText("ui_session_expired_popup_title"),
                message = TinyLoc.GetText("ui_session_expired_popup_body"),
                showButton = false,
                showCloseButton = false,
                canCloseWithEscape = false
            });
        }

        void ITinyApiServerCallbacks.HighLoadCallback() {

        }

        /// <summary>
        /// Same blocking popup as for an invalid session, with the maintenance text.
        /// </summary>
        void ITinyApiServerCallbacks.InMaintenanceModeCallback() {
            GAME.ShowOverlayBits(OverlayElementType.None);
            ArenaStars.QueuePopupDialogue(new PopupDialogueContent { 
                title = TinyLoc.GetText("ui_maintenance_mode_popup_title"),
                message = TinyLoc.GetText("ui_maintenance_mode_popup_message"),
                showButton = false,
                showCloseButton = false,
                canCloseWithEscape = false
            });
        }

        /// <summary>
        /// Passes the Unix start time of announced maintenance to the overlay.
        /// </summary>
        void ITinyApiServerCallbacks.SetMaintenanceModeTime(int maintenanceModeUnixStartTime) {
            ScreenOverlay.instance.SetMaintenanceModeStartTime(maintenanceModeUnixStartTime);
        }

        /// <summary>
        /// Passes the Unix time of an announced new version to the overlay.
        /// </summary>
        void ITinyApiServerCallbacks.SetNewVersionTime(int newVersionUnixStartTime) {
            ScreenOverlay.instance.SetNewVersionStartTime(newVersionUnixStartTime);
        }

        /// <summary>
        /// Fills the {EMAIL} and {PLAYER_ID} placeholders of the localized text, then shows the
        /// same kind of blocking popup; the support email comes from the global defs.
        /// </summary>
        void ITinyApiServerCallbacks.Banned(int playerId) {
            string message = TinyLoc.GetText("ui_banned_popup_message");
            message = message.Replace("{EMAIL}", DefManager.globalGameDefs.supportEmail);
            message = message.Replace("{PLAYER_ID}", playerId.ToString());

            GAME.ShowOverlayBits(OverlayElementType.None);
            ArenaStars.QueuePopupDialogue(new PopupDialogueContent { 
                title = TinyLoc.GetText("ui_banned_popup_title"),
                message = message,
                showButton = false,
                showCloseButton = false,
                canCloseWithEscape = false
            });
        }

        /// <summary>
        /// Reads from the notification defs, so it needs definitions to be loaded.
        /// </summary>
        public int GetMaxActiveNotification() {
            return DefManager.localNotifDefs.maxActiveNotifications;
        }

        /// <summary>
        /// True unless the player has turned notifications off in local settings.
        /// </summary>
        public bool AreNotificationsAllowed() {
            return !localSettings.notificationsDisabled;
        }

        public bool IsSpecificNotificationAllowed(int id) {
            return PlayerManager.IsNotifEnabled(id);
        }

        /// <summary>
        /// Schedules the notifications queued when the app goes to the background. It returns at
        /// once if definitions or player data are missing. It schedules pending news and the
        /// miss-you reminders, then a chest reminder, a daily-crowns notification and an
        /// upcoming-quest notification.
        /// </summary>
        public void SetClosingNotifications() {
            if (DefManager.localNotifDefs == null || PlayerManager.playerData == null) {
                return;
            }

            PlayerManager.persistentDeviceData.PruneExpiredPersistentNews();
            for (int num = 0; num < PlayerManager.persistentDeviceData.persistentNews.Count; ++num) {
                PersistentNewsNotif news = PlayerManager.persistentDeviceData.persistentNews[num];
                if (news.SecondsRemaining() > 0) {
                    ScheduleNewsNotification(news);
                }
            }
            
            ScheduleWeMissYou();
            
            var chestQueued = false;
            var chestUnlocking = false;
            var chestUnlockSeconds = 0;
            ChestInst chestUnlocked = null;
            // Stops at the first unlocking chest, so chests after it are never checked for
            // CanStart; chestQueued only reflects chests before it.
            foreach (var chest in PlayerManager.playerData.chests) {
                ChestState state = chest.CurrentState;
                if (state == ChestState.CanStart) {
                    chestQueued = true;
                }

                if (state == ChestState.Unlocking) {
                    chestUnlocking = true;
                    chestUnlockSeconds = TinyApiServer.GetSecondsUntil(chest.openedAfterUnixTime);
                    chestUnlocked = chest;
                    break;
                }
            }
            
            // The forgot-chest reminder fires only when a chest can be started and none is
            // unlocking. An unlocking chest whose unlock time has already passed, giving negative
            // seconds, schedules nothing.
            if (chestQueued && !chestUnlocking) {
                ScheduleForgotChest();
            } else if (chestUnlocking && chestUnlockSeconds >= 0) {
                ScheduleChestUnlocked(chestUnlocked.Def.rarity, chestUnlockSeconds);
            }
            
            PlayerDailyCrownData dailyCrowns = PlayerManager.playerData.dailyCrownsData;
            // Unclaimed crowns that reach the requirement get a reminder after the configured
            // delay; once collected, a notification is set for the end of the daily period
            // instead.
            if (!dailyCrowns.collected && dailyCrowns.currentCrowns >= dailyCrowns.requiredCrowns) {
                TinyLocalNotifManager.QueueLocalNotification((int)eTinyLocalNotifType.ReadyDailyCrowns, DefManager.localNotifDefs.forgotDailyCrownsSeconds);
            }
            else if (dailyCrowns.collected) {
                int secondsUntilEnd = TinyApiServer.GetSecondsUntil(dailyCrowns.endUnixTimestamp);
                TinyLocalNotifManager.QueueLocalNotification((int)eTinyLocalNotifType.DailyQuestsReset, secondsUntilEnd);
            }

            NextScheduledQuest nextQuest = PlayerManager.playerData.nextQuest;
            // A start time of -1 or an empty name token means there is no upcoming quest to
            // announce.
            if (nextQuest.startTimeUnix != -1 && !nextQuest.nameToken.IsNullOrEmpty()) {
                int secondsUntilStart = TinyApiServer.GetSecondsUntil(nextQuest.startTimeUnix);
                var tokens = new[] {
                    new TinyLocSubStringToken("{QUESTNAME}", TinyLoc.GetText(nextQuest.nameToken)),
                };
                TinyLocalNotifManager.QueueLocalNotification((int)eTinyLocalNotifType.QuestAvailable, secondsUntilStart, tokens);
            }
        }

        public static void ScheduleWeMissYou() {
            // Day counts from the defs become delays in seconds; for example, firstMissYouDays 3
            // gives 259200 seconds.
            TinyLocalNotifManager.QueueLocalNotification((int)eTinyLocalNotifType.MissYou1, DefManager.localNotifDefs.firstMissYouDays * ArenaStars.SECONDS_IN_A_DAY);
            TinyLocalNotifManager.QueueLocalNotification((int)eTinyLocalNotifType.MissYou2, DefManager.localNotifDefs.secondMissYouDays * ArenaStars.SECONDS_IN_A_DAY);
        }
        
        public static void ScheduleNewsNotification(PersistentNewsNotif newsNotif) {
            TinyLocalNotifManager.QueueNewsNotification(newsNotif);
        }

        /// <summary>
        /// Maps chest rarity to its own ready notification; any rarity without a case uses the
        /// generic ChestReady type.
        /// </summary>
        public static void ScheduleChestUnlocked(eRarityType rarity, int time) {
            eTinyLocalNotifType locType = eTinyLocalNotifType.ChestReady;
            switch (rarity) {
            case eRarityType.Common:
                locType = eTinyLocalNotifType.CommonChestReady;
                break;
            case eRarityType.Rare:
                locType = eTinyLocalNotifType.RareChestReady;
                break;
            case eRarityType.Epic:
                locType = eTinyLocalNotifType.EpicChestReady;
                break;
            case eRarityType.Legendary:
                locType = eTinyLocalNotifType.LegendaryChestReady;
                break;
            case eRarityType.Heroic:
                locType = eTinyLocalNotifType.HeroicChestReady;
                break;
            }

            TinyLocalNotifManager.QueueLocalNotification((int)locType, time);
        }

        public static void ScheduleForgotChest() {
            TinyLocalNotifManager.QueueLocalNotification((int)eTinyLocalNotifType.ForgotChestNotif, DefManager.localNotifDefs.noChestsSeconds);
        }
        
        /// <summary>
        /// Passes the incoming string unchanged to TinyPlugin.HandleJavaMessage.
        /// </summary>
        public void TinyPluginMessage(string message) {
            TinyPlugin.HandleJavaMessage(message);
        }
    }
}
