/*
 * Draws the mod's settings screens with Unity IMGUI and writes each choice straight into
 * Bonfire.Instance.Status as the player clicks. A box button opens the main settings window. From
 * there the player can move to a crest-unlock window or a status-reset window, and each of those
 * can send the player back. Three static Pending flags decide which window shows: each Draw…UI
 * method returns at once unless its own flag is set, and the buttons switch the flags. Crest data
 * is looked up lazily. DrawEnemyHealthBars paints bars over enemies using colours that
 * EnsureHpBarColors copies from shared label styles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BonfireSilksong.GUIComponents;
using BonfireSilksong.Leveling;
using UnityEngine;

namespace BonfireSilksong.Settings
{
    /// <summary>
    /// Holds the crest lookup, the scroll position and the unlock state between GUI passes; the
    /// colour and texture fields are static and shared.
    /// </summary>
    public class SettingsGUI
    {
        /// <summary>
        /// Crest identifiers matched against ToolCrest asset names in InitCrestDictionary and
        /// against PlayerData.CurrentCrestID before slot unlocking; a crest whose name is not
        /// listed here never enters _crestDict.
        /// </summary>
        private readonly string[] _crestNames =
        {
            "Hunter_v3",
            "Wanderer",
            "Reaper",
            "Warrior",
            "Witch",
            "Toolmaster",
            "Spell",
        };

        /// <summary>
        /// Maps each identifier from _crestNames to its loaded ToolCrest. InitCrestDictionary fills
        /// it, and while it stays empty DrawExtraSettingsButton retries the lookup on every call.
        /// </summary>
        private readonly Dictionary<string, ToolCrest> _crestDict = new();

        /// <summary>
        /// Set when every crest in _crestDict is unlocked, either found at lookup time or after
        /// UnlockCrest("All"); it picks the message at the top of the crest window and is never set
        /// back to false in this class.
        /// </summary>
        private bool _allCrestsUnlocked = false;
        /// <summary>
        /// The Pending flags are static, so every SettingsGUI instance shares them; each button in
        /// this class clears one flag before setting another, so at most one window is marked
        /// pending by these transitions.
        /// </summary>
        public static bool PendingSettingsWindow = false;
        public static bool PendingCrestUnlock = false;
        public static bool PendingStatusReset = false;
        /// <summary>
        /// Fixed window sizes in GUI units; each window is centred on BonfireGUI.Width and
        /// BonfireGUI.Height rather than placed at a fixed spot.
        /// </summary>
        private const float SettingsWidth = 590f;
        private const float SettingsHeight = 675f;
        private const float SettingsOuterOffset = 10f;
        private const float SettingsInnerOffset = 20f;
        /// <summary>
        /// Reused beyond the step buttons: the height constant also sizes the number labels and
        /// some spacing, and the width constant sets the height of the settings footer.
        /// </summary>
        private const float SettingsAdjustButtonWidth = 60f;
        private const float SettingsAdjustButtonHeight = 30f;
        private const float StatusResetWidth = 600f;
        private const float StatusResetHeight = 530f;
        private const float CrestUnlockWidth = 420f;
        private const float CrestUnlockHeight = 700f;
        /// <summary>
        /// Kept between frames because BeginScrollView returns the updated position, which must be
        /// passed back on the next pass.
        /// </summary>
        private Vector2 _settingsScrollPos;

        // Bar colors from static-styled UI labels
        private static bool _hpBarColorsInitialized = false;
        /// <summary>
        /// Hold the default Color value, with every component zero, until EnsureHpBarColors
        /// succeeds; DrawEnemyHealthBars uses whatever is stored here.
        /// </summary>
        private static Color _enemyColor;
        private static Color _progLow;
        private static Color _progMedium;
        private static Color _progHigh;

        // Single solid texture for drawing rects
        private static Texture2D _tex;

        // Localization
        private readonly Localization _loc = Localization.Loc;

        /// <summary>
        /// Draws the entry button inside a box and performs the lazy crest lookup, which has to be
        /// in place before the crest window indexes _crestDict.
        /// </summary>
        public void DrawExtraSettingsButton()
        {
            // An empty dictionary means the lookup has not run yet or found no matching crests, so
            // it is repeated on the next call.
            if (_crestDict.Count == 0)
                InitCrestDictionary();

            // Resets the tint so an earlier background colour does not carry into this box and
            // button.
            GUI.backgroundColor = Color.white;

            GUILayout.BeginVertical("box");

            // The button can be clicked only while BonfireGUI.NoWindowsPending is true.
            GUI.enabled = BonfireGUI.NoWindowsPending;

            if (
                CustomCursor.Button(
                    _loc.Get("settings.title"),
                    GUIStyles.ButtonStyle,
                    GUILayout.Height(40)
                )
            )
            {
                // Clearing the crest flag first leaves only the settings window pending.
                PendingCrestUnlock = false;
                PendingSettingsWindow = true;
            }

            // GUI.enabled is global IMGUI state, so it is restored here; otherwise every control
            // drawn after this one would inherit the disabled state.
            GUI.enabled = true;

            GUILayout.EndVertical();
        }

        /// <summary>
        /// Draws the settings window in layers: a dark overlay over the whole GUI area, a gray
        /// border 4 units wide, the window body, a lighter footer strip, then the scrolling content
        /// and the footer button. These last two sit inside a group, so their coordinates are
        /// relative to the window.
        /// </summary>
        public void DrawExtraSettingsUI()
        {
            if (!PendingSettingsWindow)
                return;

            // Draw dim overlay
            GUI.color = new Color(0f, 0f, 0f, 0.8f);
            // Texture2D.whiteTexture takes its colour from GUI.color, so this one texture gives
            // the overlay, the border and the backgrounds their different colours.
            GUI.DrawTexture(
                new Rect(0, 0, BonfireGUI.Width, BonfireGUI.Height),
                Texture2D.whiteTexture
            );
            GUI.color = Color.white;

            // Window layout
            float windowWidth = SettingsWidth;
            float windowHeight = SettingsHeight;
            // Centres the window. For example, on a GUI area 1920 wide the left edge is 960 − 295
            // = 665, and at 1080 high the top is 540 − 337.5 = 202.5.
            float windowX = BonfireGUI.Width / 2f - windowWidth / 2f;
            float windowY = BonfireGUI.Height / 2f - windowHeight / 2f;

            // Border
            Rect borderRect = new Rect(
                windowX - 4,
                windowY - 4,
                windowWidth + 8,
                windowHeight + 8
            );
            GUI.color = Color.gray;
            GUI.DrawTexture(borderRect, Texture2D.whiteTexture);

            Rect settingsRect = new Rect(windowX, windowY, windowWidth, windowHeight);

            // Window background
            GUI.color = new Color(0.2f, 0.2f, 0.2f);
            GUI.DrawTexture(settingsRect, Texture2D.whiteTexture);

            // Button and footer area
            float buttonHeight = SettingsAdjustButtonWidth;
            // The footer strip is SettingsAdjustButtonWidth (60) tall and sits flush with the
            // window's bottom edge, so its top is windowY + 615.
            float buttonTop = windowY + windowHeight - buttonHeight;

            // Draw footer background strip
            GUI.color = new Color(0.3f, 0.3f, 0.3f);
            Rect footerBg = new Rect(windowX, buttonTop, windowWidth, buttonHeight);
            GUI.DrawTexture(footerBg, Texture2D.whiteTexture);
            GUI.color = Color.white;

            // Now create a “group” that covers the window area
            // so all subsequent GUILayout calls are offset to window coordinates
            CustomCursor.BeginGroup(settingsRect);

            // Area for content above the button.
            // Offset it by the window’s top-left, so (0,0) is inside the window’s inner area.
            CustomCursor.BeginArea(
                new Rect(
                    SettingsOuterOffset, // x offset within window
                    SettingsOuterOffset, // y offset within window
                    settingsRect.width - SettingsInnerOffset, // inner width
                    settingsRect.height - buttonHeight - SettingsInnerOffset // inner height
                )
            );
            // The content area starts 10 units inside the window. It is 590 − 20 = 570 wide and
            // 675 − 60 − 20 = 595 tall, so it ends at y 605, 10 units above the footer strip.
            DrawExtraSettingsContent();
            CustomCursor.EndArea();

            // Area for the bottom (footer) region, offset to the bottom of the window
            CustomCursor.BeginArea(
                new Rect(
                    0, // x offset within window
                    settingsRect.height - buttonHeight, // y offset
                    settingsRect.width, // full inner width
                    buttonHeight
                )
            );
            // The footer area spans the full 590 width from y 615 to the window bottom. It matches
            // the strip painted earlier, so the close button sits on that strip.
            DrawSettingsFooter();
            CustomCursor.EndArea();

            // End the group
            CustomCursor.EndGroup();
        }

        /// <summary>
        /// Uses the same overlay, border and centring as the settings window, with a 420 by 700
        /// window and a lighter gray body. The content is inset 20 units on each side, leaving 380
        /// by 660.
        /// </summary>
        public void DrawCrestUnlockUI()
        {
            if (!PendingCrestUnlock)
                return;

            // Draw dim overlay
            GUI.color = new Color(0f, 0f, 0f, 0.8f);
            GUI.DrawTexture(
                new Rect(0, 0, BonfireGUI.Width, BonfireGUI.Height),
                Texture2D.whiteTexture
            );
            GUI.color = Color.white;

            // Window layout
            float windowWidth = CrestUnlockWidth;
            float windowHeight = CrestUnlockHeight;
            float windowX = BonfireGUI.Width / 2f - windowWidth / 2f;
            float windowY = BonfireGUI.Height / 2f - windowHeight / 2f;

            Rect settingsRect = new Rect(windowX, windowY, windowWidth, windowHeight);

            // Border
            Rect borderRect = new Rect(
                windowX - 4,
                windowY - 4,
                windowWidth + 8,
                windowHeight + 8
            );
            GUI.color = Color.gray;
            GUI.DrawTexture(borderRect, Texture2D.whiteTexture);

            // Window background
            GUI.color = new Color(0.4f, 0.4f, 0.4f);
            GUI.DrawTexture(settingsRect, Texture2D.whiteTexture);
            GUI.color = Color.white;

            // Create window group – everything inside this is offset to the window’s coords
            CustomCursor.BeginGroup(settingsRect);

            // Area for window title and content, padded inside the window.
            CustomCursor.BeginArea(
                new Rect(
                    SettingsInnerOffset, // x offset within window
                    SettingsInnerOffset, // y offset within window
                    settingsRect.width - 40f, // content width
                    settingsRect.height - 40f
                )
            ); // content height
            GUILayout.Label("Crest Unlocking", GUIStyles.LabelStyle);
            DrawCrestUnlockConfirmContent();
            CustomCursor.EndArea();

            CustomCursor.EndGroup();
        }

        /// <summary>
        /// Confirmation window for resetting player status, built like the crest window but 600 by
        /// 530 with a red body; its inner area is 560 by 490.
        /// </summary>
        public void DrawPlayerStatusResetUI()
        {
            if (!PendingStatusReset)
                return;

            // Draw dim overlay
            GUI.color = new Color(0f, 0f, 0f, 0.8f);
            GUI.DrawTexture(
                new Rect(0, 0, BonfireGUI.Width, BonfireGUI.Height),
                Texture2D.whiteTexture
            );
            GUI.color = Color.white;

            // Window layout
            float windowWidth = StatusResetWidth;
            float windowHeight = StatusResetHeight;
            float windowX = BonfireGUI.Width / 2f - windowWidth / 2f;
            float windowY = BonfireGUI.Height / 2f - windowHeight / 2f;

            Rect settingsRect = new Rect(windowX, windowY, windowWidth, windowHeight);

            // Border
            Rect borderRect = new Rect(
                windowX - 4,
                windowY - 4,
                windowWidth + 8,
                windowHeight + 8
            );
            GUI.color = Color.gray;
            GUI.DrawTexture(borderRect, Texture2D.whiteTexture);

            // Window background
            GUI.color = new Color(0.8f, 0.2f, 0.2f);
            GUI.DrawTexture(settingsRect, Texture2D.whiteTexture);
            GUI.color = Color.white;

            CustomCursor.BeginGroup(settingsRect);

            CustomCursor.BeginArea(
                new Rect(
                    SettingsInnerOffset,
                    SettingsInnerOffset,
                    settingsRect.width - 40f,
                    settingsRect.height - 40f
                )
            );
            GUILayout.Label(_loc.Get("settings.title"), GUIStyles.LabelStyle);
            DrawPlayerStatusResetContent();
            CustomCursor.EndArea();

            CustomCursor.EndGroup();
        }

        /// <summary>
        /// Draws one bar per tracked enemy on every GUI pass while bars are enabled. Each enemy's
        /// world position is projected through Camera.main into GUI coordinates.
        /// </summary>
        public void DrawEnemyHealthBars()
        {
            PlayerStatus playerStatus = Bonfire.Instance.Status;

            if (!playerStatus.EnemyHealthBarsEnabled)
                return;

            // Without a main camera no position can be projected, so nothing is drawn.
            if (Camera.main == null)
                return;

            // EnemyHealth.EnemyMaxHp pairs each HealthManager with the maximum HP that counts as a
            // full bar.
            foreach (var kvp in EnemyHealth.EnemyMaxHp)
            {
                HealthManager hm = kvp.Key;
                // Unity's overloaded null check also catches HealthManagers whose objects have
                // been destroyed but are still keys in the dictionary.
                if (hm == null)
                    continue;

                // Project world -> screen
                Vector3 wp = Camera.main.WorldToScreenPoint(hm.transform.position);

                // If behind camera, skip
                if (wp.z < 0)
                    continue;

                float maxHp = kvp.Value;
                float currHp = hm.hp;

                // Skip enemies with extremely high HP
                if (currHp >= EnemyHealth.HpResetSentinel)
                    continue;

                // Hide if full health
                if (currHp == maxHp)
                    continue;

                // Convert from Game Screen coords for IMGUI
                float sx = wp.x * BonfireGUI.ScaleX;

                // Flip Y from GUI
                float sy = BonfireGUI.Height - wp.y * BonfireGUI.ScaleY - 100f;

                // Clamp01 keeps the fill inside the bar: 45 of 100 HP gives 0.45, while HP above
                // the stored maximum still fills only to 1.
                float ratio = Mathf.Clamp01(currHp / maxHp);
                Color barColor;

                // Bar rendering
                float barWidth;
                float barHeight;
                // With numbers shown the bar is 240 by 30 instead of 120 by 15, which leaves room
                // for the label drawn inside it.
                if (playerStatus.EnemyHpDisplayNumbers)
                {
                    // Increase bar size if displaying enemy HP
                    barWidth = 240f;
                    barHeight = SettingsAdjustButtonHeight;
                }
                else
                {
                    barWidth = 120f;
                    barHeight = 15f;
                }

                // Screen y grows upward and GUI y grows downward, so sy subtracts the scaled y
                // from Height and then lifts the bar 100 units higher. Subtracting half the width
                // centres the bar on the enemy's projected x.
                float barX = sx - barWidth / 2f;
                float barY = sy;

                // Black BG
                Rect bgRect = new Rect(barX, barY, barWidth, barHeight);
                GUI.color = new Color(0, 0, 0, 0.7f);
                // The 70% black background is drawn at full width, so the empty part of the bar
                // stays visible behind the fill.
                GUI.DrawTexture(bgRect, SolidTex());

                // Filled bar
                if (playerStatus.EnemyHpBarColorProgression)
                    barColor = (ratio > 0.6f) ? _progHigh
                        : (ratio > 0.3f) ? _progMedium
                        : _progLow;
                else
                    barColor = _enemyColor;

                // The thresholds are strict. A ratio of 0.45 gives the medium colour, exactly 0.6
                // is still medium, and exactly 0.3 is low. The filled width for a small bar at
                // 0.45 is 120 × 0.45 = 54.
                GUI.color = barColor;
                GUI.DrawTexture(new Rect(barX, barY, barWidth * ratio, barHeight), SolidTex());

                // Only show numbers if enabled
                if (playerStatus.EnemyHpDisplayNumbers)
                {
                    GUI.color = Color.white;
                    // The label is laid out inside the bar's own rect between two flexible spaces,
                    // which centres it vertically on the bar.
                    GUILayout.BeginArea(bgRect);
                    GUILayout.BeginVertical();
                    GUILayout.FlexibleSpace();
                    GUILayout.Label($"{currHp} / {maxHp}", GUIStyles.HpBarStyle);
                    GUILayout.FlexibleSpace();
                    GUILayout.EndVertical();
                    GUILayout.EndArea();
                }
                // Resets the colour so the next enemy's background and any later GUI are not
                // tinted with this bar's colour.
                GUI.color = Color.white;
            }
        }

        /// <summary>
        /// Copies the text colours of the four HP label styles into the bar colours, so the bars
        /// match the coloured legend in the overlay settings. It does nothing while any style is
        /// still null, and nothing again after one full copy, so it can be called every frame.
        /// </summary>
        public void EnsureHpBarColors()
        {
            if (_hpBarColorsInitialized)
                return; // Colors already initialized

            if (
                GUIStyles.EnemyHpStyle == null
                || GUIStyles.HpLowStyle == null
                || GUIStyles.HpMediumStyle == null
                || GUIStyles.HpHighStyle == null
            )
                return; // One or more bar color styles haven't initialized yet

            _enemyColor = GUIStyles.EnemyHpStyle.normal.textColor;
            _progLow = GUIStyles.HpLowStyle.normal.textColor;
            _progMedium = GUIStyles.HpMediumStyle.normal.textColor;
            _progHigh = GUIStyles.HpHighStyle.normal.textColor;

            _hpBarColorsInitialized = true; // Colors are initialized!
        }

        /// <summary>
        /// Lazily creates one shared 1×1 white texture. Because it is white, GUI.color alone
        /// decides the colour each rect is drawn with.
        /// </summary>
        private static Texture2D SolidTex()
        {
            if (_tex == null)
            {
                _tex = new Texture2D(1, 1);
                _tex.SetPixel(0, 0, Color.white);
                // Apply uploads the pixel change to the GPU; the SetPixel change does not appear
                // in drawing until this runs.
                _tex.Apply();
            }
            return _tex;
        }

        // Content shown above the footer
        private void DrawExtraSettingsContent()
        {
            // The scroll view lets the settings grow taller than the 595-unit content area. The
            // trailing space keeps the last button clear of the area's bottom edge.
            _settingsScrollPos = CustomCursor.BeginScrollView(_settingsScrollPos);

            DrawToggleSettings();
            GUILayout.Space(15f);
            // These two buttons leave the settings window and open the crest window or the reset
            // window.
            DrawCrestUnlockButton();
            GUILayout.Space(15f);
            DrawPlayerStatusResetButton();
            GUILayout.Space(SettingsAdjustButtonHeight);

            CustomCursor.EndScrollView();
            // Reset so other UI isn't accidentally tinted
            GUI.backgroundColor = Color.white;
        }

        // The footer bar pinned to the bottom
        private void DrawSettingsFooter()
        {
            // Flexible spaces on all four sides centre the 160 by 35 close button inside the
            // 60-unit footer area.
            GUILayout.BeginVertical();
            GUILayout.FlexibleSpace();
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (
                CustomCursor.Button(
                    _loc.Get("settings.footer.title"),
                    GUIStyles.CrestUnlockButtonStyle,
                    GUILayout.Width(160),
                    GUILayout.Height(35)
                )
            )
            {
                // Closing only clears the flag, because every setting was already written to
                // Status as it changed.
                PendingSettingsWindow = false;
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.EndVertical();
        }

        /// <summary>
        /// General section: the shared step size that the cursor-speed and damage-overlay buttons
        /// use, plus the debug and crit-effect toggles.
        /// </summary>
        private void DrawGeneralUI()
        {
            PlayerStatus playerSettings = Bonfire.Instance.Status;

            GUILayout.Label(_loc.Get("settings.general.stepsize.text"));

            GUILayout.BeginHorizontal(GUILayout.Width(160f));
            if (
                CustomCursor.Button(
                    "-",
                    GUILayout.Width(SettingsAdjustButtonWidth),
                    GUILayout.Height(SettingsAdjustButtonHeight)
                )
            )
            {
                // The step moves in fives between 5 and 100. At 5 the minus button gives Max(5, 0)
                // = 5, and at 100 the plus button gives Min(100, 105) = 100.
                playerSettings.AdjustButtonStep = (int)
                    Mathf.Max(5, playerSettings.AdjustButtonStep - 5);
            }

            GUILayout.Space(SettingsOuterOffset);
            GUILayout.Label(
                $"{playerSettings.AdjustButtonStep}",
                GUIStyles.LabelCenteredStyle,
                GUILayout.Width(SettingsAdjustButtonHeight),
                GUILayout.Height(SettingsAdjustButtonHeight)
            );
            GUILayout.Space(SettingsOuterOffset);

            if (
                CustomCursor.Button(
                    "+",
                    GUILayout.Width(SettingsAdjustButtonWidth),
                    GUILayout.Height(SettingsAdjustButtonHeight)
                )
            )
            {
                playerSettings.AdjustButtonStep = Mathf.Min(
                    100,
                    playerSettings.AdjustButtonStep + 5
                );
            }
            GUILayout.EndHorizontal();

            GUILayout.Space(SettingsOuterOffset);
            // Toggle returns the new state each frame, so assigning it back is what stores a
            // click.
            playerSettings.DebugTeleport = CustomCursor.Toggle(
                playerSettings.DebugTeleport,
                _loc.Get("settings.general.debugteleport.text"),
                GUIStyles.WordWrapToggleStyle,
                GUILayout.Width(510)
            );

            // The debug-log label is filled with LoggingOverlay's two message limits through named
            // placeholders.
            playerSettings.DebugLogs = CustomCursor.Toggle(
                playerSettings.DebugLogs,
                _loc.Get(
                    "settings.general.debuglogs.text",
                    ("debuglogsmaxmessages", LoggingOverlay.MaxMessages),
                    ("debuglogsmaxmessagesextended", LoggingOverlay.MaxMessagesExtended)
                ),
                GUIStyles.WordWrapToggleStyle,
                GUILayout.Width(510)
            );

            GUILayout.Space(SettingsOuterOffset);
            playerSettings.DisplayPlayerCritEffect = CustomCursor.Toggle(
                playerSettings.DisplayPlayerCritEffect,
                _loc.Get("settings.overlay.playercriteffect.text"),
                GUIStyles.WordWrapToggleStyle,
                GUILayout.Width(510)
            );

            playerSettings.DisplayEnemyCritEffect = CustomCursor.Toggle(
                playerSettings.DisplayEnemyCritEffect,
                _loc.Get("settings.overlay.enemycriteffect.text"),
                GUIStyles.WordWrapToggleStyle,
                GUILayout.Width(510)
            );
        }

        /// <summary>
        /// Cursor section. It is greyed out unless the game reports an attached controller. The
        /// speed changes by the current step size and is clamped to the range CustomCursor.MinSpeed
        /// to CustomCursor.MaxSpeed.
        /// </summary>
        private void DrawCursorSettings()
        {
            PlayerStatus playerSettings = Bonfire.Instance.Status;

            // Every control drawn until the reset at the end of this method inherits this enabled
            // state, including the label lines.
            GUI.enabled = GameManager.instance.inputHandler.gameController.IsAttached;

            GUILayout.Space(SettingsOuterOffset);
            GUILayout.Label(_loc.Get("settings.cursor.text"), GUIStyles.SettingsHeader2);
            GUILayout.Label(
                _loc.Get(
                    "settings.cursor.speed.text",
                    ("cursorminspeed", CustomCursor.MinSpeed),
                    ("cursormaxspeed", CustomCursor.MaxSpeed)
                )
            );

            GUILayout.BeginHorizontal(GUILayout.Width(160));
            if (
                CustomCursor.Button(
                    "-",
                    GUILayout.Width(SettingsAdjustButtonWidth),
                    GUILayout.Height(SettingsAdjustButtonHeight)
                )
            )
            {
                // A step larger than the gap to the limit lands exactly on the limit rather than
                // passing it.
                playerSettings.CustomCursorSpeed = Mathf.Max(
                    CustomCursor.MinSpeed,
                    playerSettings.CustomCursorSpeed - playerSettings.AdjustButtonStep
                );
            }

            GUILayout.Space(SettingsOuterOffset);
            GUILayout.Label(
                $"{playerSettings.CustomCursorSpeed}",
                GUIStyles.LabelCenteredStyle,
                GUILayout.Width(SettingsAdjustButtonHeight),
                GUILayout.Height(SettingsAdjustButtonHeight)
            );
            GUILayout.Space(SettingsOuterOffset);

            if (
                CustomCursor.Button(
                    "+",
                    GUILayout.Width(SettingsAdjustButtonWidth),
                    GUILayout.Height(SettingsAdjustButtonHeight)
                )
            )
            {
                playerSettings.CustomCursorSpeed = Mathf.Min(
                    CustomCursor.MaxSpeed,
                    playerSettings.CustomCursorSpeed + playerSettings.AdjustButtonStep
                );
            }
            GUILayout.EndHorizontal();

            GUILayout.Space(SettingsOuterOffset);
            playerSettings.DisplayGameCursorWithGamepad = CustomCursor.Toggle(
                playerSettings.DisplayGameCursorWithGamepad,
                _loc.Get("settings.cursor.display.text")
            );

            // Restored so the overlay section that follows is not affected by the controller
            // check.
            GUI.enabled = true;
        }

        /// <summary>
        /// Overlay section: the enemy health bar options, the range indicator toggle, and the
        /// damage overlay with its X and Y position steppers.
        /// </summary>
        private void DrawOverlaySettings()
        {
            PlayerStatus playerSettings = Bonfire.Instance.Status;

            // Largest position that keeps the overlay and its frame inside the GUI area
            int matchDamageOverlayXWidth = (int)(BonfireGUI.Width - DamageOverlay.Width - DamageOverlay.BoxOffset);
            int matchDamageOverlayYHeight = (int)(BonfireGUI.Height - DamageOverlay.Height - DamageOverlay.BoxOffset);

            GUILayout.Space(SettingsOuterOffset);
            GUILayout.Label(
                _loc.Get("settings.overlay.components.title"),
                GUIStyles.SettingsHeader2
            );

            // User must allow enemyhealthbars.enabled first, before showing these other options
            GUILayout.BeginHorizontal(GUILayout.Width(520));
            playerSettings.EnemyHealthBarsEnabled = CustomCursor.Toggle(
                playerSettings.EnemyHealthBarsEnabled,
                "Display enemy health bars"
            );
            // The legend shows the bar colour through EnemyHpStyle, the same style
            // EnsureHpBarColors reads from, followed by a hotkey hint.
            GUILayout.Label("(");
            GUILayout.Label(
                _loc.Get("settings.overlay.enemyhpbars.barcolor.text"),
                GUIStyles.EnemyHpStyle
            );
            GUILayout.Label(">");
            GUILayout.Label(_loc.Get("settings.overlay.enemyhpbars.barcolor.hotkeytext") + ")");
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal(GUILayout.Width(490));
            GUILayout.Space(15f);
            // The progression and numbers options are disabled while bars are off. Their stored
            // values are kept but have no effect then, because DrawEnemyHealthBars returns early.
            GUI.enabled = playerSettings.EnemyHealthBarsEnabled;
            playerSettings.EnemyHpBarColorProgression = CustomCursor.Toggle(
                playerSettings.EnemyHpBarColorProgression,
                _loc.Get("settings.overlay.enemyhpbars.barprogression.text")
            );
            GUILayout.Label("(");
            GUILayout.Label(
                _loc.Get("settings.overlay.enemyhpbars.barprogression.highhptext"),
                GUIStyles.HpHighStyle
            );
            GUILayout.Label("→");
            GUILayout.Label(
                _loc.Get("settings.overlay.enemyhpbars.barprogression.mediumhptext"),
                GUIStyles.HpMediumStyle
            );
            GUILayout.Label("→");
            GUILayout.Label(
                _loc.Get("settings.overlay.enemyhpbars.barprogression.lowhptext"),
                GUIStyles.HpLowStyle
            );
            GUILayout.Label(")");
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Space(15f);
            playerSettings.EnemyHpDisplayNumbers = CustomCursor.Toggle(
                playerSettings.EnemyHpDisplayNumbers,
                _loc.Get("settings.overlay.enemyhpbars.shownumbers.text")
            );
            GUILayout.EndHorizontal();

            GUILayout.Space(SettingsOuterOffset);
            // Re-enabled after the bar options, so the range indicator and the damage overlay
            // toggle stay usable either way.
            GUI.enabled = true;

            playerSettings.ShowCustomRangeIndicator = CustomCursor.Toggle(
                playerSettings.ShowCustomRangeIndicator,
                _loc.Get("settings.overlay.showrangeindicator.text")
            );

            GUILayout.Space(SettingsOuterOffset);

            playerSettings.ShowDamageOverlay = CustomCursor.Toggle(
                playerSettings.ShowDamageOverlay,
                _loc.Get("settings.overlay.showdamageoverlay.text"),
                GUIStyles.WordWrapToggleStyle,
                GUILayout.Width(510)
            );

            // The position steppers follow ShowDamageOverlay. Its own toggle above was drawn while
            // GUI.enabled was true, so it can always switch them back on.
            GUI.enabled = playerSettings.ShowDamageOverlay;
            GUILayout.BeginHorizontal(GUILayout.Width(450));
            GUILayout.Space(SettingsOuterOffset);
            GUILayout.Label(_loc.Get("settings.overlay.damageoverlay.xpositiontext"));
            GUILayout.Label(_loc.Get("settings.overlay.damageoverlay.ypositiontext"));
            GUILayout.EndHorizontal();

            // An outer row holds two inner rows, one for X and one for Y, which places them side
            // by side under the labels above.
            GUILayout.BeginHorizontal(GUILayout.Width(450));
            GUILayout.Space(SettingsOuterOffset);
            GUILayout.BeginHorizontal();
            if (
                CustomCursor.Button(
                    "-",
                    GUILayout.Width(SettingsAdjustButtonWidth),
                    GUILayout.Height(SettingsAdjustButtonHeight)
                )
            )
            {
                // The lower bound is 5 on both axes, and the float from Mathf.Max is cast back to
                // int. For example, X at 20 with a step of 25 becomes Max(5, −5) = 5.
                playerSettings.DamageOverlayX = (int)Mathf.Max(
                    5f,
                    playerSettings.DamageOverlayX - playerSettings.AdjustButtonStep
                );
            }

            GUILayout.Space(SettingsOuterOffset);
            GUILayout.Label(
                $"{playerSettings.DamageOverlayX}",
                GUIStyles.LabelCenteredStyle,
                GUILayout.Width(SettingsAdjustButtonHeight),
                GUILayout.Height(SettingsAdjustButtonHeight)
            );
            GUILayout.Space(SettingsOuterOffset);

            if (
                CustomCursor.Button(
                    "+",
                    GUILayout.Width(SettingsAdjustButtonWidth),
                    GUILayout.Height(SettingsAdjustButtonHeight)
                )
            )
            {
                // The upper bound is the cap computed at the top of this method. Mathf.Min on two
                // ints already returns an int, so no cast is needed.
                playerSettings.DamageOverlayX = Mathf.Min(
                    matchDamageOverlayXWidth,
                    playerSettings.DamageOverlayX + playerSettings.AdjustButtonStep
                );
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            if (
                CustomCursor.Button(
                    "-",
                    GUILayout.Width(SettingsAdjustButtonWidth),
                    GUILayout.Height(SettingsAdjustButtonHeight)
                )
            )
            {
                playerSettings.DamageOverlayY = (int)Mathf.Max(
                    5f,
                    playerSettings.DamageOverlayY - playerSettings.AdjustButtonStep
                );
            }

            GUILayout.Space(SettingsOuterOffset);
            GUILayout.Label(
                $"{playerSettings.DamageOverlayY}",
                GUIStyles.LabelCenteredStyle,
                GUILayout.Width(SettingsAdjustButtonHeight),
                GUILayout.Height(SettingsAdjustButtonHeight)
            );
            GUILayout.Space(SettingsOuterOffset);

            if (
                CustomCursor.Button(
                    "+",
                    GUILayout.Width(SettingsAdjustButtonWidth),
                    GUILayout.Height(SettingsAdjustButtonHeight)
                )
            )
            {
                playerSettings.DamageOverlayY = Mathf.Min(
                    matchDamageOverlayYHeight,
                    playerSettings.DamageOverlayY + playerSettings.AdjustButtonStep
                );
            }
            GUILayout.EndHorizontal();
            GUILayout.EndHorizontal();

            // Restored after the last stepper, which may have been drawn disabled.
            GUI.enabled = true;
        }

        /// <summary>
        /// Fast-travel section with a single toggle for resetting music after a teleport.
        /// </summary>
        private void DrawFastTravelSettings()
        {
            PlayerStatus playerSettings = Bonfire.Instance.Status;

            GUILayout.Space(SettingsOuterOffset);
            playerSettings.ResetMusicAfterTeleport = CustomCursor.Toggle(
                playerSettings.ResetMusicAfterTeleport,
                _loc.Get("settings.fasttravel.text"),
                GUIStyles.WordWrapToggleStyle,
                GUILayout.Width(510)
            );
        }

        /// <summary>
        /// Gameplay section: the delivery quest penalty and timer toggles under one header, and two
        /// more toggles under a literal "Other" header.
        /// </summary>
        private void DrawGameplaySettings()
        {
            PlayerStatus playerSettings = Bonfire.Instance.Status;

            GUILayout.Space(SettingsOuterOffset);
            GUILayout.Label(
                _loc.Get("settings.gameplay.deliveryquests.title"),
                GUIStyles.SettingsHeader2
            );
            playerSettings.DeliveryQuestsRemoveDamage = CustomCursor.Toggle(
                playerSettings.DeliveryQuestsRemoveDamage,
                _loc.Get("settings.gameplay.deliveryquests.removepenaltytext")
            );

            playerSettings.DeliveryQuestsRemoveTimer = CustomCursor.Toggle(
                playerSettings.DeliveryQuestsRemoveTimer,
                _loc.Get("settings.gameplay.deliveryquests.removetimertext")
            );

            GUILayout.Space(SettingsOuterOffset);
            GUILayout.Label("Other", GUIStyles.SettingsHeader2);

            playerSettings.ReduceFleaGamesScoreLimit = CustomCursor.Toggle(
                playerSettings.ReduceFleaGamesScoreLimit,
                _loc.Get("settings.gameplay.other.reducefleascoretext")
            );
            playerSettings.EasierSprintmasterRaces = CustomCursor.Toggle(
                playerSettings.EasierSprintmasterRaces,
                _loc.Get("settings.gameplay.other.easiersprintmasterracetext")
            );
        }

        /// <summary>
        /// Lays out four boxes in a fixed order, with 20 units between boxes: general, then cursor
        /// and overlay together, then fast travel, then gameplay.
        /// </summary>
        private void DrawToggleSettings()
        {
            GUILayout.BeginVertical("box");
            GUILayout.Label(_loc.Get("settings.togglesettings.general"), GUIStyles.SettingsHeader);
            DrawGeneralUI();
            GUILayout.EndVertical();
            GUILayout.Space(SettingsInnerOffset);

            GUILayout.BeginVertical("box");
            GUILayout.Label(_loc.Get("settings.togglesettings.overlay"), GUIStyles.SettingsHeader);
            DrawCursorSettings();
            GUILayout.Space(SettingsOuterOffset);
            DrawOverlaySettings();
            GUILayout.EndVertical();
            GUILayout.Space(SettingsInnerOffset);

            GUILayout.BeginVertical("box");
            GUILayout.Label(
                _loc.Get("settings.togglesettings.teleport"),
                GUIStyles.SettingsHeader
            );
            DrawFastTravelSettings();
            GUILayout.EndVertical();
            GUILayout.Space(SettingsInnerOffset);

            GUILayout.BeginVertical("box");
            GUILayout.Label(
                _loc.Get("settings.togglesettings.gameplay"),
                GUIStyles.SettingsHeader
            );
            DrawGameplaySettings();
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Switches from the settings window straight to the crest window. The settings flag is
        /// cleared first, so only the crest window draws.
        /// </summary>
        private void DrawCrestUnlockButton()
        {
            if (
                CustomCursor.Button(
                    _loc.Get("settings.crestunlockbutton.text"),
                    GUILayout.Height(SettingsAdjustButtonHeight)
                )
            )
            {
                PendingSettingsWindow = false;
                PendingCrestUnlock = true;
            }
        }

        /// <summary>
        /// Body of the crest window: a status line, one button per crest, a slot-unlock button for
        /// the equipped crest, and a close button that returns to settings.
        /// </summary>
        private void DrawCrestUnlockConfirmContent()
        {
            GUILayout.Space(SettingsOuterOffset);

            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            // Shows the all-unlocked message only when _allCrestsUnlocked is true; the ?? ""
            // covers a null result from Get.
            GUILayout.Label(
                (_allCrestsUnlocked ? _loc.Get("settings.crestunlockconfirm.allunlockedtext") : "") ?? "",
                GUIStyles.CrestUnlockLabelStyle
            );
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            GUILayout.Space(SettingsOuterOffset);

            // Each call passes a localized label and a crest id. The id must be a key in
            // _crestDict, because CrestUnlockButton indexes the dictionary directly.
            CrestUnlockButton(
                _loc.Get("settings.crestunlockconfirm.hunterv2"),
                "Hunter_v3"
            );
            CrestUnlockButton(
                _loc.Get("settings.crestunlockconfirm.wanderer"),
                "Wanderer"
            );
            CrestUnlockButton(_loc.Get("settings.crestunlockconfirm.reaper"), "Reaper");
            CrestUnlockButton(
                _loc.Get("settings.crestunlockconfirm.beast"),
                "Warrior"
            );
            CrestUnlockButton(_loc.Get("settings.crestunlockconfirm.witch"), "Witch");
            CrestUnlockButton(
                _loc.Get("settings.crestunlockconfirm.architect"),
                "Toolmaster"
            );
            CrestUnlockButton(
                _loc.Get("settings.crestunlockconfirm.shaman"),
                "Spell"
            );

            GUILayout.Space(40f);

            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            // CurrentCrestID is read every frame, so the button follows whichever crest is
            // equipped while the window is open.
            string currentCrestId = PlayerData.instance.CurrentCrestID;
            GUI.enabled = _crestNames.Contains(currentCrestId); // Only attempt unlocking if the player has a crest
            if (
                CustomCursor.Button(
                    _loc.Get("settings.crestunlockconfirm.memoryslotunlock"),
                    GUIStyles.CrestUnlockButtonStyle,
                    GUILayout.Width(300),
                    GUILayout.Height(50)
                )
            )
            {
                // UnlockAllCrestSlots makes its own checks as well: it returns without change when
                // the crest is not in _crestDict or is still locked.
                UnlockAllCrestSlots(currentCrestId);
            }
            GUI.enabled = true;
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            // Go back button
            GUILayout.Space(40f);

            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            // The previous background colour is saved and restored, so the light red tint applies
            // only to the close button.
            Color prevColor = GUI.backgroundColor;
            GUI.backgroundColor = new Color(1f, 0.6f, 0.6f); // Light red
            if (
                CustomCursor.Button(
                    _loc.Get("settings.crestunlockconfirm.closewindow"),
                    GUIStyles.CrestUnlockButtonStyle,
                    GUILayout.Width(150),
                    GUILayout.Height(50)
                )
            )
            {
                // Settings are saved on close, and the flags then send the player back to the
                // settings window rather than out of the menu.
                Bonfire.Instance.SaveSettings();
                PendingSettingsWindow = true;
                PendingCrestUnlock = false;
            }
            GUI.backgroundColor = prevColor;
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// Tints the reset button red. The tint is global IMGUI state and stays in effect until
        /// DrawExtraSettingsContent resets it after the scroll view ends.
        /// </summary>
        private void DrawPlayerStatusResetButton()
        {
            GUI.backgroundColor = Color.red;
            if (
                CustomCursor.Button(
                    _loc.Get("settings.playerstatusreset.resetbutton"),
                    GUILayout.Height(SettingsAdjustButtonHeight)
                )
            )
            {
                PendingSettingsWindow = false;
                PendingStatusReset = true;
            }
        }

        /// <summary>
        /// Body of the reset window: two warning labels, the second naming the current save profile
        /// id, then confirm and cancel buttons side by side.
        /// </summary>
        private void DrawPlayerStatusResetContent()
        {
            GUILayout.Space(SettingsOuterOffset);
            GUILayout.Label(
                _loc.Get("settings.playerstatusreset.content.text"),
                GUIStyles.CrestUnlockLabelStyle
            );

            GUILayout.Space(SettingsOuterOffset);
            GUILayout.Label(
                _loc.Get(
                    "settings.playerstatusreset.content.text2",
                    ("saveprofileid", GameManager.instance.profileID)
                ),
                GUIStyles.CrestUnlockLabelStyle
            );
            GUILayout.Space(25f);

            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (
                CustomCursor.Button(
                    _loc.Get("settings.playerstatusreset.content.confirmbutton"),
                    GUIStyles.CrestUnlockButtonStyle,
                    GUILayout.Width(200),
                    GUILayout.Height(50)
                )
            )
            {
                // Confirm returns to the settings window, replaces Status with a fresh instance,
                // respecs the leveling system and then saves. SaveSettings runs after the swap and
                // the respec.
                PendingStatusReset = false;
                PendingSettingsWindow = true;
                ResetPlayerStatus();
                LevelingSystem.Instance.Respec(true);
                Bonfire.Instance.SaveSettings();
            }
            GUILayout.Space(SettingsAdjustButtonHeight);
            if (
                CustomCursor.Button(
                    _loc.Get("settings.playerstatusreset.content.cancelbutton"),
                    GUIStyles.CrestUnlockButtonStyle,
                    GUILayout.Width(200),
                    GUILayout.Height(50)
                )
            )
            {
                // Cancel only switches windows back and leaves Status untouched.
                PendingStatusReset = false;
                PendingSettingsWindow = true;
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// Collects every loaded ToolCrest whose name is in _crestNames. It then sets
        /// _allCrestsUnlocked only if every collected crest is already unlocked.
        /// </summary>
        private void InitCrestDictionary()
        {
            // FindObjectsOfTypeAll also returns loaded assets and inactive objects, not only
            // objects in the active scene.
            var allCrests = Resources.FindObjectsOfTypeAll<ToolCrest>();
            if (allCrests == null)
                return;

            foreach (var crest in allCrests)
            {
                // A later crest with the same name overwrites the earlier entry, so each name maps
                // to a single crest.
                if (_crestNames.Contains(crest.name))
                    _crestDict[crest.name] = crest;
            }
            Bonfire.Log.LogDebug("[SettingsGUI] Crest dictionary initialized.");

            // Check if all crests are unlocked or not
            foreach (var crest in _crestDict.Values)
            {
                // Returning at the first locked crest leaves _allCrestsUnlocked false.
                if (!crest.IsUnlocked)
                    return;
            }
            // If we make it here, all crests are already unlocked.
            // Set the flag to true so our UI adapts appropriately
            _allCrestsUnlocked = true;
            Bonfire.Log.LogDebug("All crests already unlocked.");
        }

        /// <summary>
        /// Draws one centred crest button. The id "All" gets a light blue button 250 wide, disabled
        /// once _allCrestsUnlocked is set. Any other id gets a button 320 wide, disabled when that
        /// crest is already unlocked, with an "already unlocked" suffix.
        /// </summary>
        private void CrestUnlockButton(string displayName, string crestName)
        {
            GUILayout.Space(SettingsOuterOffset);
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();

            if (crestName == "All")
            {
                GUI.enabled = !_allCrestsUnlocked;
                Color prevColor = GUI.backgroundColor;
                GUI.backgroundColor = new Color(0.6f, 0.6f, 1f); // Light blue
                if (
                    CustomCursor.Button(
                        displayName ?? "",
                        GUIStyles.CrestUnlockButtonStyle,
                        GUILayout.Width(250),
                        GUILayout.Height(40)
                    )
                )
                {
                    UnlockCrest("All");
                }
                GUI.backgroundColor = prevColor;
                GUI.enabled = true;
            }
            else
            {
                // IsUnlocked is read every frame, so after a click the button becomes disabled and
                // gains the suffix on the next pass.
                bool isUnlocked = _crestDict[crestName].IsUnlocked;
                GUI.enabled = !isUnlocked; // Prevents interacting with already unlocked crests
                if (
                    CustomCursor.Button(
                        displayName + " " + (isUnlocked ? " " + _loc.Get("settings.crestunlockbutton.alreadyunlocked") : ""),
                        GUIStyles.CrestUnlockButtonStyle,
                        GUILayout.Width(320),
                        GUILayout.Height(40)
                    )
                )
                {
                    UnlockCrest(crestName);
                }
                GUI.enabled = true;
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// The id "All" unlocks each crest in _crestDict that is still locked and sets
        /// _allCrestsUnlocked; a single known id unlocks just that crest. The settings and the game
        /// are saved afterwards, even when the name matches neither case.
        /// </summary>
        private void UnlockCrest(string name)
        {
            if (name == "All")
            {
                foreach (var crest in _crestDict.Values)
                {
                    if (crest.IsUnlocked)
                        continue;
                    crest.Unlock();
                    Bonfire.Log.LogDebug("Crest Unlocked: " + name);
                }
                _allCrestsUnlocked = true;
            }
            else if (_crestDict.Keys.Contains(name))
            {
                _crestDict[name].Unlock();
                Bonfire.Log.LogDebug("Crest Unlocked: " + name);
            }
            Bonfire.Instance.SaveSettings();
            GameManager.instance.SaveGame(null);
        }

        /// <summary>
        /// Clears the locked flag on every slot of the named crest, provided the crest is in
        /// _crestDict and already unlocked. Slots that are already open are left alone and not
        /// logged.
        /// </summary>
        private void UnlockAllCrestSlots(string name)
        {
            if (!_crestDict.Keys.Contains(name))
                return; // Crest doesn't exist

            ToolCrest crest = _crestDict[name];

            if (!crest.IsUnlocked)
                return; // Crest is locked, can't add slots

            ToolCrest.SlotInfo[] crestSlots = crest.Slots;
            for (int i = 0; i < crestSlots.Length; i++)
            {
                if (crestSlots[i].IsLocked)
                {
                    crestSlots[i].IsLocked = false;
                    Bonfire.Log.LogDebug("Unlocked slot number " + i);
                }
            }
            Bonfire.Log.LogDebug(
                $"Crest {name}: Unlocked all {crestSlots.Length} slots."
            );
        }

        /// <summary>
        /// Builds a new PlayerStatus that copies the listed display and gameplay preferences from
        /// the current one, while every other field takes PlayerStatus defaults. A setting added to
        /// PlayerStatus but not listed here is therefore reset along with the rest.
        /// </summary>
        private void ResetPlayerStatus()
        {
            PlayerStatus curStatus = Bonfire.Instance.Status;
            PlayerStatus newStatus = new PlayerStatus
            {
                // Preserve these settings
                LevelingInfoStyle = curStatus.LevelingInfoStyle,
                BenchMenuStyle = curStatus.BenchMenuStyle,
                DebugTeleport = curStatus.DebugTeleport,
                DebugLogs = curStatus.DebugLogs,
                DisplayPlayerCritEffect = curStatus.DisplayPlayerCritEffect,
                DisplayEnemyCritEffect = curStatus.DisplayEnemyCritEffect,
                AdjustButtonStep = curStatus.AdjustButtonStep,
                CustomCursorSpeed = curStatus.CustomCursorSpeed,
                DisplayGameCursorWithGamepad = curStatus.DisplayGameCursorWithGamepad,
                ShowCustomRangeIndicator = curStatus.ShowCustomRangeIndicator,
                ShowDamageOverlay = curStatus.ShowDamageOverlay,
                DamageOverlayX = curStatus.DamageOverlayX,
                DamageOverlayY = curStatus.DamageOverlayY,
                ResetMusicAfterTeleport = curStatus.ResetMusicAfterTeleport,
                EnemyHealthBarsEnabled = curStatus.EnemyHealthBarsEnabled,
                EnemyHpBarColorProgression = curStatus.EnemyHpBarColorProgression,
                EnemyHpDisplayNumbers = curStatus.EnemyHpDisplayNumbers,
                DeliveryQuestsRemoveTimer = curStatus.DeliveryQuestsRemoveTimer,
                DeliveryQuestsRemoveDamage = curStatus.DeliveryQuestsRemoveDamage,
                ReduceFleaGamesScoreLimit = curStatus.ReduceFleaGamesScoreLimit,
                EasierSprintmasterRaces = curStatus.EasierSprintmasterRaces,
            };

            // Set this as the new instance
            Bonfire.Instance.Status = newStatus;
        }
    }
}
