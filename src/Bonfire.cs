/*
 * Entry point of the plugin. Awake loads the texts, binds two configurable hotkeys, creates a
 * default status, applies all Harmony patches and hooks scene loads. Each scene load first saves,
 * or on the first pass loads, the per-slot PlayerStatus as JSON. It then makes sure the
 * LevelingSystem and BonfireGUI components exist and recomputes values derived from stats. Every
 * frame, Update clears init flags on the main menu and runs a session timer. During gameplay only,
 * it also refreshes stat-driven FSM values, reacts to sitting down at or leaving a bench, and
 * polls config and debug hotkeys. LateUpdate keeps the cursor visible while resting at a bench.
 */
using BepInEx;
using BepInEx.Configuration;
using BonfireSilksong.GUIComponents;
using BonfireSilksong.Leveling;
using BonfireSilksong.Leveling.UI;
using BonfireSilksong.Settings;
using BonfireSilksong.Teleport;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using BepInEx.Logging;
using HarmonyLib;

namespace BonfireSilksong
{
    [BepInPlugin(ModID, ModName, ModVersion)]
    public class Bonfire : BaseUnityPlugin
    {
        public const string ModID = "elrerex.silksong.bonfire-silksong";
        public const string ModName = "Bonfire-Silksong";
        public const string ModVersion = "1.0.3";

        public const string LocalizationFile = "en.loc";

        /// <summary>
        /// Created at type load so logging works before Awake, which then swaps in the plugin's own
        /// Logger.
        /// </summary>
        internal static ManualLogSource Log = BepInEx.Logging.Logger.CreateLogSource(ModName);
        public static Bonfire Instance;

        /// <summary>
        /// Per-slot progress and settings. SaveSettings writes it, and LoadSettings replaces it
        /// with a fresh or deserialized instance.
        /// </summary>
        public PlayerStatus Status;

        public bool SessionInitialized = false;
        /// <summary>
        /// While true, the next SaveSettings call loads the slot file instead of writing. It is
        /// re-armed whenever no save slot is active (profile ID below 1).
        /// </summary>
        private bool _firstSave = true;

        //hotkeys
        ConfigEntry<KeyboardShortcut> _enemyHpBarHotkey;
        /// <summary>
        /// Local copies of the two toggles, seeded from Status on the first gameplay frame; each
        /// press flips the value Status holds now and writes it back.
        /// </summary>
        bool _enemyHPBarsEnabled;
        ConfigEntry<KeyboardShortcut> _damageOverlayHotkey;
        bool _damageOverlayEnabled;
        bool _hotkeysInitialized = false;
        readonly KeyboardShortcut _debugTeleport = new KeyboardShortcut(KeyCode.F2, KeyCode.LeftControl);
        readonly KeyboardShortcut _debugShowLogs = new KeyboardShortcut(KeyCode.F3, KeyCode.LeftControl);
        readonly KeyboardShortcut _debugShowExtendedLogs = new KeyboardShortcut(KeyCode.F4, KeyCode.LeftControl);

        #region Dicts
        
        /// <summary>
        /// Set while the inventory is open or the game is paused at a bench. The first frame after
        /// both close triggers one blue health refresh.
        /// </summary>
        bool _invClosedCheck = false;
        /// <summary>
        /// Remembers the previous atBench value so sitting down and getting up are each handled
        /// once.
        /// </summary>
        bool _satDown = false;
        
        #endregion

        private void Awake()
        {
            Instance = this;
            Log = Logger;

            // Folder of the plugin's own DLL. The full path survives Load's own combine with the
            // plugin folder.
            string pluginPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            Localization.Loc = new Localization();
            Localization.Loc.Load(Path.Combine(pluginPath, LocalizationFile));

            Log.LogInfo("Initializing Bonfire-Silksong...");

            _enemyHpBarHotkey = Instance.Config.Bind(
                "Hotkeys",
                "Enemy HP bar Toggle",
                new KeyboardShortcut(KeyCode.H, KeyCode.LeftControl),
                "Toggle enemy HP bars on/off");
            _damageOverlayHotkey = Instance.Config.Bind(
                "Hotkeys",
                "Damage info Toggle",
                new KeyboardShortcut(KeyCode.L, KeyCode.LeftControl),
                "Toggle damage info panel on/off");

            // When GameManager does not exist yet, this only assigns a default PlayerStatus. Real
            // slot data is read later through the _firstSave path.
            LoadSettings();
            _firstSave = true;

            // Load harmony patches
            new Harmony(ModID).PatchAll(typeof(Bonfire).Assembly);

            // All three handlers are removed again in OnDestroy.
            SceneManager.sceneLoaded += OnSceneLoaded;
            SceneManager.sceneLoaded += PaleNailsSpawner.OnSceneLoaded;
            SceneManager.sceneLoaded += RangeIndicator.OnSceneLoaded;

            Log.LogInfo("Bonfire-Silksong initialized");
        }

        private void OnDestroy()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneLoaded -= PaleNailsSpawner.OnSceneLoaded;
            SceneManager.sceneLoaded -= RangeIndicator.OnSceneLoaded;
        }

        private void Update()
        {
            // These two run even outside gameplay, so the flags reset and the timer holds while on
            // the main menu.
            ResetInitFlags();
            CheckSessionInit();

            if (IsNotGamePlayState())
                return;

            IntelligenceStat.UpdateBindFSMValues();
            AtBenchCheck();
            CheckConfigHotkeys();
            CheckDebugHotkeys();
        }

        private void LateUpdate()
        {
            if (IsNotGamePlayState())
                return;

            PlayerData pd = PlayerData.instance;
            GameManager gm = GameManager.instance;

            if (pd == null || gm == null) 
                return;

            // Re-shows the cursor every late frame at a bench, since it is only hidden or shown
            // here and in the GUI pass.
            if (pd.atBench)
            {
                if (!pd.isInventoryOpen && !gm.isPaused)
                {
                    ShowCursor();

                    if (_invClosedCheck)
                    {
                        BlueHealthUpdate.CallUpdateBlueHP(-1);
                        _invClosedCheck = false;
                    }
                }
                else
                    _invClosedCheck = true;
            }
        }

        private string SavePath()
        {
            int id = GameManager.instance.profileID;
            // For example, profile 2 gives Bonfire-Silksong_Save2.json in the BepInEx config
            // folder.
            return Path.Combine(Paths.ConfigPath, $"Bonfire-Silksong_Save{id}.json");
        }

        public void SaveSettings()
        {
            if (GameManager.instance == null) return;

            int id = GameManager.instance.profileID;
            Log.LogDebug($"[Bonfire] SaveSettings: save slot " + id);

            if (id < 1)
            {
                _firstSave = true;
                return;
            }

            // there is a 2 fold issue I have not been able to identify
            // 1. PlayerStatus gets saved only if you opened a new game and went to bench
            // 2. after saving, PlayerStatus values gets lost and random values get set
            if (_firstSave)
            {
                LoadSettings();
                _firstSave = false;
                return;
            }

            // serialize PlayerStatus struct
            string json = JsonUtility.ToJson(Status, true);
            File.WriteAllText(SavePath(), json);
        }

        public void LoadSettings()
        {
            if (GameManager.instance == null)
            {
                Status = new PlayerStatus();
                return;
            }

            int id = GameManager.instance.profileID;
            Log.LogDebug($"[Bonfire] LoadSettings: save slot " + id);

            if (id < 1)
            {
                _firstSave = true;
                Status = new PlayerStatus();
                return;
            }

            // create new PlayerStatus if save file hasn't been created yet,
            // otherwise create PlayerStatus from save file data
            if (!File.Exists(SavePath()))
            {
                Status = new PlayerStatus();
                return;
            }

            // deserialize into a new PlayerStatus instance
            string data = File.ReadAllText(SavePath());
            Status = JsonUtility.FromJson<PlayerStatus>(data);

            return;
        }
        
        public void ShowCursor()
        {
            if (GameManager.instance == null) return;

            // If gamepad is connected, don't show game cursor (unless override)
            if (GameManager.instance.inputHandler.gameController.IsAttached && !Instance.Status.DisplayGameCursorWithGamepad)
            {
                Cursor.visible = false;
            }
            else
            {
                if (HeroController.instance?.cState != null)
                {
                    Cursor.lockState = CursorLockMode.None;
                    // With the hero present, the cursor is unlocked and shown only at a bench or
                    // on the pause menu. Without a hero state, only pausing shows it.
                    Cursor.visible = (PlayerData.instance.atBench || GameManager.instance.isPaused);
                }
                else
                    Cursor.visible = GameManager.instance.isPaused;
            }
        }

        public float SessionInitTimer { get; private set; }

        /// <summary>
        /// Returns true when there is no GameManager, when on the main menu, or when the scene is
        /// not a gameplay scene. Update, LateUpdate and the GUI use it to skip their work.
        /// </summary>
        public static bool IsNotGamePlayState()
        {
            if (GameManager.instance == null || GameManager.instance.GameState == GlobalEnums.GameState.MAIN_MENU)
            {
                // Gameplay not ready
                return true;
            }

            if (!GameManager.instance.IsGameplayScene())
            {
                // Gameplay not ready
                return true;
            }

            return false;
        }

        private void Init()
        {
            // The components are only added once PlayerData exists. Each is added once to this
            // plugin's GameObject, guarded by its static Instance.
            if (PlayerData.instance == null) return;

            if (LevelingSystem.Instance == null)
                gameObject.AddComponent<LevelingSystem>();
            
            if (BonfireGUI.Instance == null)
                gameObject.AddComponent<BonfireGUI>();
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Saving runs first, so on the first scene of a session Status is loaded from the slot
            // before the stat-derived values below read it.
            SaveSettings();
            Init();
            SettingsPatch.RegisterCrestChapelScenes(GameManager.instance?.GetSceneNameString()); //fail-safe
            LevelingSystem.Instance?.RefreshRelicsDeposited();
            LevelingSystem.MilestoneBonus = ResilienceStat.GetGlassCannonMilestoneBonus(Status.ResilienceStat);
            
            WisdomStat.UpdateCogflyWarriorSpawnLimit();
        }

        void CheckSessionInit()
        {
            // The timer is held at 10 seconds while already initialized or on the main menu.
            // Otherwise it counts down by frame time, and SessionInitialized turns true once it
            // reaches zero, about 10 seconds after leaving the menu. A missing GameManager also
            // counts down, because the null-conditional result does not equal MAIN_MENU.
            if (SessionInitialized || GameManager.instance?.GameState == GlobalEnums.GameState.MAIN_MENU)
            {
                // In a new game, there's still a race condition between our initialization and
                // other mods that do the same thing. Wait to initialize
                SessionInitTimer = 10f;
            }
            else
            {
                SessionInitTimer -= Time.deltaTime;
                if (SessionInitTimer > 0f)
                {
                    return;
                }

                SessionInitialized = true;
            }
        }

        void ResetInitFlags()
        {
            if (GameManager.instance == null) return;

            // Returning to the main menu clears every init flag, so the next session initializes
            // its blue health, bind cost and game data again.
            if (GameManager.instance.GameState == GlobalEnums.GameState.MAIN_MENU)
            {
                IntelligenceStat.BindCostInit = false;
                BlueHealthUpdate.BlueHpInit = false;
                Instance.SessionInitialized = false;

                Leveling.UI.GameData.DataInitialized = false;
            }
        }

        void AtBenchCheck()
        {
            if (PlayerData.instance == null) return;
            // On sitting down, the code saves progress, turns off the weaver aura and clears the
            // taunt flag. SatDownAtBench is withdrawn at once if blue health has not been
            // initialized yet.
            if (PlayerData.instance.atBench && !_satDown)
            {
                Log.LogDebug("[Bonfire] Sat down on a bench");
                _satDown = true;
                BlueHealthUpdate.SatDownAtBench = true;
                SaveSettings();
                IntelligenceStat.DisableWeaverAura();
                LevelingPatch.Taunted = false;

                if (!BlueHealthUpdate.BlueHpInit)
                {
                    BlueHealthUpdate.SatDownAtBench = false;
                }
            }
            else if (!PlayerData.instance.atBench && _satDown)
            {
                // On getting up, the bench flag is cleared and the tool equipped state is
                // refreshed.
                _satDown = false;
                BlueHealthUpdate.SatDownAtBench = false;
                WisdomStat.UpdateToolEquippedState();
            }
        }

        private void CheckConfigHotkeys()
        {
            // The seeding happens on the first gameplay frame, when Status holds the slot data
            // instead of Awake's default.
            if (!_hotkeysInitialized)
            {
                _enemyHPBarsEnabled = Instance.Status.EnemyHealthBarsEnabled;
                _damageOverlayEnabled = Instance.Status.ShowDamageOverlay;
                _hotkeysInitialized = true;
            }
            
            // Enable/Disable Enemy HP Bar Hotkey (Ctrl+H)
            if (_enemyHpBarHotkey.Value.IsDown())
            {
                _enemyHPBarsEnabled = !Instance.Status.EnemyHealthBarsEnabled;
                Instance.Status.EnemyHealthBarsEnabled = _enemyHPBarsEnabled;
            }

            // Enable/Disable Enemy Damage Overlay Hotkey (Ctrl+L)
            if (_damageOverlayHotkey.Value.IsDown())
            {
                _damageOverlayEnabled = !Instance.Status.ShowDamageOverlay;
                Instance.Status.ShowDamageOverlay = _damageOverlayEnabled;
            }

        }


        private void CheckDebugHotkeys()
        {
            // GUILogger is created by BonfireGUI.Awake, so debug hotkeys do nothing until that
            // component exists.
            LoggingOverlay guiLogger = BonfireGUI.GUILogger;

            if (guiLogger == null)
                return;

            // Ctrl+F2 sets the respawn point to a fixed scene and bench marker, then reuses the
            // bench teleport to go there.
            if (Status.DebugTeleport && _debugTeleport.IsDown())
            {
                PlayerData pd = PlayerData.instance;
                pd.tempRespawnScene = "Tut_03"; //RestroomTut
                pd.tempRespawnMarker = "RestBench";
                pd.tempRespawnType = 1;
                BenchTeleport.TeleportToBench();
            }

            if (Status.DebugLogs)
            {
                // Ctrl+F3 and Ctrl+F4 each toggle their own log view. When both are pressed in one
                // frame, only Ctrl+F3 is handled, because of the else-if.
                if (_debugShowLogs.IsDown())
                {
                    if (guiLogger.DisplayLogs)
                    {
                        guiLogger.DisableLogsDisplay();

                    }
                    else
                    {
                        guiLogger.SetLogsDisplay();
                    }
                }
                else if (_debugShowExtendedLogs.IsDown())
                {
                    if (guiLogger.DisplayExtendedLogs)
                    {
                        guiLogger.DisableLogsDisplay();
                    }
                    else
                    {
                        guiLogger.SetExtendedLogsDisplay();
                    }
                }
            }
            else
            {
                // If debug logs get switched off while a log view is shown, the overlay is
                // disposed and hidden.
                if (guiLogger.DisplayLogs || guiLogger.DisplayExtendedLogs)
                {
                    guiLogger.Dispose();
                    guiLogger.DisableLogsDisplay();
                }
            }

        }
    }
}
