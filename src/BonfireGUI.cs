/*
 * Draws all on-screen UI of the mod in a fixed 1920x1080 layout space, scaled uniformly to the
 * real screen. It is added by the plugin's Init. Awake creates the settings, teleport, leveling
 * and log windows and subscribes the log overlay to BepInEx logging. OnGUI draws the fast-travel
 * screen on its own when it is open. Otherwise, while playing or paused with the inventory closed,
 * it draws the bench panels and pop-ups when resting at a bench, then health bars, the damage
 * overlay and logs. Update maps controller buttons to closing fast travel, teleporting, or backing
 * out of pop-ups.
 */
using System.Collections.Generic;
using System.Linq;
using BonfireSilksong.GUIComponents;
using BonfireSilksong.Leveling;
using BonfireSilksong.Leveling.UI;
using BonfireSilksong.Settings;
using BonfireSilksong.Teleport;
using HutongGames.PlayMaker;
using UnityEngine;

namespace BonfireSilksong
{
    /// <summary>
    /// Creating a class for gui element placement. 
    /// Width and Height globals should always equal unity's "width" and "height" of 1920x1080p screen. 
    /// </summary>
    public class BonfireGUI : MonoBehaviour
    {
        public static BonfireGUI Instance;
        /// <summary>
        /// True while the bench UI was shown, so leaving the bench resets the cursor and the
        /// pending level-up once.
        /// </summary>
        private bool _benchCheck = false;

        //window refs
        public static LevelingGUI Leveling;
        public static SettingsGUI Settings;
        public static TeleportGUI Teleport;
        public static LoggingOverlay GUILogger;

        #region GUI window scaling to properly center display

        //default widths for a 1080p monitor
        private const float defaultScreenWidth = 1920f;
        private const float defaultScreenHeight = 1080f;

        public static float Width { get => defaultScreenWidth; }
        public static float Height { get => defaultScreenHeight; }

        //ex. 1920px / 1920px 
        public static float ScaleX { get => Width / Screen.width; }
        /// <summary>
        /// Layout units per screen pixel. For example, a 2560-pixel-wide screen gives 1920 / 2560 =
        /// 0.75.
        /// </summary>
        public static float ScaleY { get => Height / Screen.height; }

        /// <summary>
        /// True only when none of the four pop-ups is open. The main bench panel is drawn disabled
        /// otherwise.
        /// </summary>
        public static bool NoWindowsPending
        {
            get
            {
                return !SettingsGUI.PendingSettingsWindow && !SettingsGUI.PendingCrestUnlock && !SettingsGUI.PendingStatusReset && !HelpWindow.PendingHelpWindow;
            }
        }

        #endregion

        static bool InInventory()
        {
            // Reads the "Open" bool of the inventory FSM. A missing tagged object, FSM or variable
            // counts as closed.
            GameObject inventoryObject = GameObject.FindGameObjectWithTag("Inventory Top");
            if (inventoryObject == null)
                return false;
            PlayMakerFSM inventoryControl = FSMUtility.LocateFSM(inventoryObject, "Inventory Control");
            if (inventoryControl == null)
                return false;
            FsmBool inventoryOpen = inventoryControl.FsmVariables.GetFsmBool("Open");
            if (inventoryOpen == null)
                return false;
            return inventoryOpen.Value;
        }

        private void Awake()
        {
            Instance = this;
            Settings = new SettingsGUI();
            Teleport = new TeleportGUI();
            Leveling = new LevelingGUI();
            GUILogger = new LoggingOverlay();
            // Registered as a BepInEx log listener so logged lines reach the overlay. It is
            // removed and disposed in OnDestroy.
            BepInEx.Logging.Logger.Listeners.Add(GUILogger);
            InitializeRangeIndicators();
        }

        private void OnDestroy()
        {
            BepInEx.Logging.Logger.Listeners.Remove(GUILogger);
            GUILogger.Dispose();
        }
        
        private void OnGUI()
        {
            if (Bonfire.IsNotGamePlayState())
                return;

            PlayerStatus ps = Bonfire.Instance.Status;

            // Remember the default matrix
            Matrix4x4 oldMatrix = GUI.matrix;

            CustomCursor.ResetCursorStack();

            // Start cursor position
            CustomCursor.Update();

            // Taking the smaller ratio keeps the whole 1920x1080 layout on screen. For example,
            // 2560x1080 gives min(1.333, 1) = 1. The matrix is restored on every return path so
            // drawing after this method is unscaled.
            float scale = Mathf.Min(Screen.width / defaultScreenWidth, Screen.height / defaultScreenHeight);
            GUI.matrix = Matrix4x4.Scale(new Vector3(scale, scale, 1));

            // Create fonts and custom styles if they don't exist yet
            GUIStyles.EnsureFonts();
            GUIStyles.EnsureStyles();
            Settings.EnsureHpBarColors();

            // GUI Pass
            GUI.enabled = true;

            // While fast travel is open, only its screen and cursor are drawn, and everything
            // else, including health bars, is skipped.
            if (TeleportGUI.FastTravelDisplay)
            {
                Teleport.DrawBenchFastTravelUI();
                Bonfire.Instance.ShowCursor();
                CustomCursor.DrawCustomCursor();
                GUI.matrix = oldMatrix;
                return;
            }

            if ((GameManager.instance.GameState != GlobalEnums.GameState.PLAYING &&
                GameManager.instance.GameState != GlobalEnums.GameState.PAUSED) ||
                InInventory())
            {
                GUI.matrix = oldMatrix;
                return;
            }
            
            // Pausing at a bench also takes this else path, which clears all pending pop-ups.
            if (PlayerData.instance.atBench && !GameManager.instance.isPaused)
            {
                _benchCheck = true;

                GUI.backgroundColor = Color.white;
                GUI.contentColor = Color.white;
                GUI.color = Color.white;

                // The bench panel is disabled while a pop-up is open. GUI is re-enabled so the
                // pop-ups drawn next stay clickable.
                GUI.enabled = NoWindowsPending;
                DrawBenchUI();
                GUI.enabled = true;

                Settings.DrawExtraSettingsUI();

                Settings.DrawCrestUnlockUI();

                Settings.DrawPlayerStatusResetUI();

                HelpWindow.Display();
            }
            else
            {
                SettingsGUI.PendingCrestUnlock = false;
                SettingsGUI.PendingSettingsWindow = false;
                SettingsGUI.PendingStatusReset = false;
                HelpWindow.PendingHelpWindow = false;
            }

            // On leaving the bench, the cursor returns to its start position and unspent level-up
            // points are dropped.
            if (!PlayerData.instance.atBench && _benchCheck)
            {
                //reset cursor position
                CustomCursor.ResetCursorPosition();
                //reset level up allotment
                LevelingSystem.Instance.ResetPendingLevelUp();
                _benchCheck = false;
            }

            RangeIndicator.UpdateFading();

            Settings.DrawEnemyHealthBars();

            if (ps.ShowDamageOverlay)
            {
                DamageOverlay.Display(ps.DamageOverlayX, ps.DamageOverlayY);
            }

            if (ps.DebugLogs && (GUILogger.DisplayLogs || GUILogger.DisplayExtendedLogs))
            {
                GUILogger.Update();
                GUILogger.Display();
            }

            // The drawn cursor only replaces the system cursor for gamepad play at a bench while
            // the hero is not paused.
            if (GameManager.instance.inputHandler.gameController.IsAttached && !HeroController.instance.IsPaused() && PlayerData.instance.atBench)
            {
                CustomCursor.DrawCustomCursor();
            }

            GUI.matrix = oldMatrix;
        }

        private void Update()
        {
            if (Bonfire.IsNotGamePlayState())
                return;

            HeroActions actions = GameManager.instance?.inputHandler?.inputActions;
            if (actions == null) return;

            // With fast travel open, map, inventory, cancel or cast closes it, and the dream-nail
            // button starts the teleport coroutine on the plugin object.
            if (TeleportGUI.FastTravelDisplay)
            {
                if (actions.OpenInventoryMap.WasPressed ||
                    actions.QuickMap.WasPressed ||
                    actions.OpenInventory.WasPressed ||
                    actions.MenuCancel.WasPressed ||
                    actions.QuickCast.WasPressed ||
                    actions.Cast.WasPressed)
                {
                    Teleport.CloseFastTravelMenu();
                }
                else if (actions.DreamNail.WasPressed)
                {
                    Bonfire.Instance.StartCoroutine(Teleport.DoTeleport());
                }
            }

            // At a bench, cast works as "back". It goes from crest unlock or reset to the settings
            // window, and from settings it saves and closes. From help it closes.
            if ((actions.QuickCast.WasPressed || actions.Cast.WasPressed) && PlayerData.instance.atBench)
            {
                if (SettingsGUI.PendingCrestUnlock || SettingsGUI.PendingStatusReset)
                {
                    SettingsGUI.PendingCrestUnlock = false;
                    SettingsGUI.PendingStatusReset = false;
                    SettingsGUI.PendingSettingsWindow = true;
                }
                else if (SettingsGUI.PendingSettingsWindow)
                {
                    Bonfire.Instance.SaveSettings();
                    SettingsGUI.PendingSettingsWindow = false;
                }
                else if (HelpWindow.PendingHelpWindow)
                    HelpWindow.PendingHelpWindow = false;
            }
        }

        #region GUI Functions

        void DrawBenchUI()
        {
            Leveling.DrawLevelingUI();

            // The area opened here is closed by CustomCursor.EndArea at the end of this method.
            Leveling.DrawOtherUIBeginArea();
            GUILayout.Label("Other", GUIStyles.LevelHeaderStyle);
            GUILayout.Space(5f);

            Settings.DrawExtraSettingsButton();
            GUILayout.Space(5f);

            Teleport.DrawBenchFastTravelButton();
            GUILayout.Space(5f);

            CustomCursor.EndArea();
        }

        private void InitializeRangeIndicators()
        {
            // Registers three indicators by name. Their scene-load handler is hooked by the
            // plugin.
            RangeIndicator.Add(new RangeIndicator("reflect"));
            RangeIndicator.Add(new RangeIndicator("reflectSecondary"));
            RangeIndicator.Add(new RangeIndicator("weaverAura"));
        }

        #endregion
    }

}
