/*
 * Holds the shared fonts and IMGUI styles for the mod's menus as static fields that are built on
 * demand. EnsureFonts fills the two Trajan font fields by searching the loaded Font objects by
 * name. EnsureStyles creates each missing GUIStyle as a copy of the current GUI.skin label, button
 * or toggle, then overrides its font, size, alignment, padding or text colour. Call EnsureFonts
 * first: a style copies the font reference when it is built and is never rebuilt, so a style made
 * while a font field is null keeps no Trajan font.
 */
using BonfireSilksong.Teleport;
using UnityEngine;

namespace BonfireSilksong {
    /// <summary>
    /// Every field is static, so all callers share the same instances, and a change one caller
    /// makes to a style's properties shows up for every other caller.
    /// </summary>
    public static class GUIStyles {
        /// <summary>
        /// These stay null until EnsureFonts finds a loaded font with the matching name, and a
        /// style built before then carries a null font.
        /// </summary>
        public static Font TrajanBold;
        public static Font TrajanNormal;

        /// <summary>
        /// These two styles set no font, so they keep whatever font the copied skin style has,
        /// whether or not EnsureFonts has run.
        /// </summary>
        public static GUIStyle WordWrapToggleStyle;
        public static GUIStyle LabelCenteredStyle;

        /// <summary>
        /// There are four header levels. Each uses the regular Trajan font in bold and a different
        /// text colour, with sizes stepping down from 15 to 12.
        /// </summary>
        public static GUIStyle SettingsHeader;
        public static GUIStyle SettingsHeader2;
        public static GUIStyle SettingsHeader3;
        public static GUIStyle SettingsHeader4;
        public static GUIStyle LevelHeaderStyle;
        public static GUIStyle LabelStyle;
        public static GUIStyle ButtonStyle;
        /// <summary>
        /// EnemyHpStyle and the three Hp level styles change only the normal text colour of a
        /// copied label, so their font and size come from the skin.
        /// </summary>
        public static GUIStyle EnemyHpStyle;
        public static GUIStyle HpHighStyle;
        public static GUIStyle HpMediumStyle;
        public static GUIStyle HpLowStyle;
        public static GUIStyle HpBarStyle;
        public static GUIStyle CrestUnlockLabelStyle;
        public static GUIStyle CrestUnlockButtonStyle;
        public static GUIStyle FastTravelUnlockLabelStyle;

        public static GUIStyle BenchListAreaLabelStyle;
        public static GUIStyle BenchListButtonStyle;
        public static GUIStyle BenchListButtonSelectedStyle;
        public static GUIStyle FastTravelConfirmHeaderStyle;
        public static GUIStyle FastTravelConfirmDestinationStyle;

        /// <summary>
        /// Among the LvlInfo styles, headers and global lines use size 17, labels use 14 and the
        /// button uses 12, all in the regular Trajan font in bold. They differ mainly in text
        /// colour.
        /// </summary>
        public static GUIStyle LvlInfoGlobalLvlDataStyle;
        public static GUIStyle LvlInfoGlobalBonusStyle;
        public static GUIStyle LvlInfoGlobalUnlockStyle;
        public static GUIStyle LvlInfoHeaderPrimaryStyle;
        public static GUIStyle LvlInfoHeaderSecondaryStyle;
        public static GUIStyle LvlInfoHeaderMilestoneStyle;
        public static GUIStyle LvlInfoButtonStyle;
        public static GUIStyle LvlInfoLabelStyle;
        public static GUIStyle LvlInfoLabelMilestone1Style;
        public static GUIStyle LvlInfoLabelMilestone2Style;
        public static GUIStyle LvlInfoLabelMilestone3Style;
        public static GUIStyle LvlInfoLabelMilestone4Style;
        public static GUIStyle LvlInfoLabelDisabledStyle;


        /// <summary>
        /// Scans every loaded Font, including assets not placed in a scene. For each field it keeps
        /// the last font with a matching name, and a font that is never found leaves its field
        /// null.
        /// </summary>
        public static void EnsureFonts() {
            // Returns early only when both fonts are known. If either is missing, every call
            // repeats the full scan and may reassign the font that was already found.
            if (TrajanBold != null && TrajanNormal != null) return;

            foreach (var f in Resources.FindObjectsOfTypeAll<Font>()) {
                // Skips null entries before reading the name, because a destroyed Unity object
                // compares equal to null.
                if (f == null) {
                    continue;
                }

                // Names must match exactly, including case. Both checks run for each font, so the
                // two lookups share a single pass.
                if (f.name == "TrajanPro-Bold")
                    TrajanBold = f;

                if (f.name == "TrajanPro-Regular")
                    TrajanNormal = f;
            }
        }

        /// <summary>
        /// Must run inside an OnGUI call, because it reads GUI.skin and Unity allows that only
        /// there. Each style has its own null check, so a style that already exists is left alone
        /// and is not refreshed if the skin or the fonts change later.
        /// </summary>
        public static void EnsureStyles() {
            if (WordWrapToggleStyle == null) {
                WordWrapToggleStyle = new GUIStyle(GUI.skin.toggle) {
                    wordWrap = true
                };
            }

            if (LabelCenteredStyle == null) {
                LabelCenteredStyle = new GUIStyle(GUI.skin.label) {
                    alignment = TextAnchor.MiddleCenter
                };
            }

            // The font stored here is whatever TrajanNormal holds at this moment; calling
            // EnsureFonts later does not update this style.
            if (SettingsHeader == null) {
                SettingsHeader = new GUIStyle(GUI.skin.label) {
                    font = TrajanNormal,
                    fontStyle = FontStyle.Bold,
                    fontSize = 15,
                    normal = { textColor = new Color(1f, 1f, 1f) }
                };
            }

            if (SettingsHeader2 == null) {
                SettingsHeader2 = new GUIStyle(GUI.skin.label) {
                    font = TrajanNormal,
                    fontStyle = FontStyle.Bold,
                    fontSize = 14,
                    normal = { textColor = new Color(0.4f, 0.4f, 0.8f) }
                };
            }

            if (SettingsHeader3 == null) {
                SettingsHeader3 = new GUIStyle(GUI.skin.label) {
                    font = TrajanNormal,
                    fontStyle = FontStyle.Bold,
                    fontSize = 13,
                    normal = { textColor = new Color(0.8f, 0.8f, 0.4f) }
                };
            }

            if (SettingsHeader4 == null) {
                SettingsHeader4 = new GUIStyle(GUI.skin.label) {
                    font = TrajanNormal,
                    fontStyle = FontStyle.Bold,
                    fontSize = 12,
                    normal = { textColor = new Color(0.8f, 0.4f, 0.4f) }
                };
            }

            if (LevelHeaderStyle == null) {
                LevelHeaderStyle = new GUIStyle(GUI.skin.label) {
                    font = TrajanNormal,
                    fontStyle = FontStyle.Bold,
                    fontSize = 17,
                    alignment = TextAnchor.MiddleCenter
                };
            }

            if (LabelStyle == null) {
                LabelStyle = new GUIStyle(GUI.skin.label) {
                    font = TrajanNormal,
                    fontStyle = FontStyle.Bold,
                    fontSize = 15,
                    alignment = TextAnchor.MiddleCenter
                };
            }

            // This button and the crest and bench list buttons take the bold font file with
            // FontStyle.Normal, whereas most labels take the regular file with FontStyle.Bold.
            if (ButtonStyle == null) {
                ButtonStyle = new GUIStyle(GUI.skin.button) {
                    font = TrajanBold,
                    fontStyle = FontStyle.Normal,
                    fontSize = 15,
                    alignment = TextAnchor.MiddleCenter
                };
            }

            if (EnemyHpStyle == null) {
                EnemyHpStyle = new GUIStyle(GUI.skin.label) {
                    normal = { textColor = new Color(1f, 0.5f, 0f) }
                };
            }

            if (HpHighStyle == null) {
                HpHighStyle = new GUIStyle(GUI.skin.label) {
                    normal = { textColor = new Color(0.2f, 0.8f, 0.2f) }
                };
            }

            if (HpMediumStyle == null) {
                HpMediumStyle = new GUIStyle(GUI.skin.label) {
                    normal = { textColor = new Color(0.7f, 0.7f, 0f) }
                };
            }

            if (HpLowStyle == null) {
                HpLowStyle = new GUIStyle(GUI.skin.label) {
                    normal = { textColor = Color.red }
                };
            }

            if (HpBarStyle == null) {
                HpBarStyle = new GUIStyle(GUI.skin.label) {
                    font = TrajanBold,
                    fontStyle = FontStyle.Bold,
                    fontSize = 19,
                    alignment = TextAnchor.MiddleCenter
                };
            }

            if (CrestUnlockLabelStyle == null) {
                CrestUnlockLabelStyle = new GUIStyle(GUI.skin.label) {
                    font = TrajanBold,
                    fontSize = 14,
                    alignment = TextAnchor.MiddleCenter,
                    wordWrap = true,
                };
            }

            if (CrestUnlockButtonStyle == null) {
                CrestUnlockButtonStyle = new GUIStyle(GUI.skin.button) {
                    font = TrajanBold,
                    fontStyle = FontStyle.Normal,
                    fontSize = 14,
                    alignment = TextAnchor.MiddleCenter,
                };
            }

            if (FastTravelUnlockLabelStyle == null) {
                FastTravelUnlockLabelStyle = new GUIStyle(GUI.skin.label) {
                    font = TrajanBold,
                    fontStyle = FontStyle.Bold,
                    fontSize = 14
                };
            }

            if (BenchListAreaLabelStyle == null) {
                BenchListAreaLabelStyle = new GUIStyle(GUI.skin.label) {
                    font = TrajanBold,
                    fontSize = 16,
                    fontStyle = FontStyle.Bold,
                    alignment = TextAnchor.MiddleLeft
                };
            }

            // Unlike the selected variant below, this style adds 10 pixels of padding left and
            // right and 5 at the top and bottom, and its text is one size smaller, so the two row
            // styles lay out their text differently.
            if (BenchListButtonStyle == null) {
                BenchListButtonStyle = new GUIStyle(GUI.skin.button) {
                    font = TrajanBold,
                    fontSize = 14,
                    fontStyle = FontStyle.Normal,
                    alignment = TextAnchor.MiddleLeft,
                    padding = new RectOffset(10, 10, 5, 5)
                };
            }

            if (BenchListButtonSelectedStyle == null) {
                BenchListButtonSelectedStyle = new GUIStyle(GUI.skin.button) {
                    font = TrajanBold,
                    fontStyle = FontStyle.Normal,
                    fontSize = 15,
                    alignment = TextAnchor.MiddleLeft,
                };
                // Replaces only the normal-state background with Unity's white texture, while
                // hover and active keep the skin's textures. GUI.backgroundColor tints this
                // texture, so the row can be drawn as a solid fill in whatever colour is set at
                // draw time.
                BenchListButtonSelectedStyle.normal.background = Texture2D.whiteTexture;
            }

            if (FastTravelConfirmHeaderStyle == null) {
                FastTravelConfirmHeaderStyle = new GUIStyle(GUI.skin.label) {
                    font = TrajanNormal,
                    fontSize = 12,
                    alignment = TextAnchor.MiddleCenter,
                    normal = { textColor = new Color(0.8f, 0.7f, 0.3f) }
                };
            }
            
            if (FastTravelConfirmDestinationStyle == null) {
                FastTravelConfirmDestinationStyle = new GUIStyle(GUI.skin.label) {
                    font = TrajanBold,
                    fontSize = 16,
                    alignment = TextAnchor.MiddleCenter,
                    normal = { textColor = Color.white }
                };
            }

            if (LvlInfoGlobalLvlDataStyle == null) {
                LvlInfoGlobalLvlDataStyle = new GUIStyle(GUI.skin.label) {
                    font = TrajanNormal,
                    fontStyle = FontStyle.Bold,
                    fontSize = 17,
                    normal = { textColor = new Color(0.6f, 0.8f, 0.6f) }
                };
            }

            if (LvlInfoGlobalBonusStyle == null) {
                LvlInfoGlobalBonusStyle = new GUIStyle(GUI.skin.label) {
                    font = TrajanNormal,
                    fontStyle = FontStyle.Bold,
                    fontSize = 17,
                    normal = { textColor = new Color(0.8f, 0.4f, 0.4f) }
                };
            }

            if (LvlInfoGlobalUnlockStyle == null) {
                LvlInfoGlobalUnlockStyle = new GUIStyle(GUI.skin.label) {
                    font = TrajanNormal,
                    fontStyle = FontStyle.Bold,
                    fontSize = 17,
                    normal = { textColor = new Color(0.4f, 0.1f, 0.8f) }
                };
            }

            if (LvlInfoHeaderPrimaryStyle == null) {
                LvlInfoHeaderPrimaryStyle = new GUIStyle(GUI.skin.label) {
                    font = TrajanNormal,
                    fontStyle = FontStyle.Bold,
                    fontSize = 17,
                    normal = { textColor = new Color(0.8f, 0.7f, 0.3f) }
                };
            }

            if (LvlInfoHeaderSecondaryStyle == null) {
                LvlInfoHeaderSecondaryStyle = new GUIStyle(GUI.skin.label) {
                    font = TrajanNormal,
                    fontStyle = FontStyle.Bold,
                    fontSize = 17,
                    normal = { textColor = new Color(0.35f, 0.85f, 0.6f) }
                };
            }

            if (LvlInfoHeaderMilestoneStyle == null) {
                LvlInfoHeaderMilestoneStyle = new GUIStyle(GUI.skin.label) {
                    font = TrajanNormal,
                    fontStyle = FontStyle.Bold,
                    fontSize = 17,
                    normal = { textColor = new Color(0.1f, 0.4f, 0.8f) }
                };
            }

            if (LvlInfoButtonStyle == null) {
                LvlInfoButtonStyle = new GUIStyle(GUI.skin.button) {
                    font = TrajanNormal,
                    fontStyle = FontStyle.Bold,
                    alignment = TextAnchor.MiddleCenter,
                    fontSize = 12
                };
                // Uses the same white background as the selected bench row, so its fill colour
                // also comes from GUI.backgroundColor at draw time.
                LvlInfoButtonStyle.normal.background = Texture2D.whiteTexture;
            }

            if (LvlInfoLabelStyle == null) {
                LvlInfoLabelStyle = new GUIStyle(GUI.skin.label) {
                    font = TrajanNormal,
                    fontStyle = FontStyle.Bold,
                    fontSize = 14
                };
            }

            // The four milestone labels differ only in text colour, while LvlInfoLabelStyle above
            // keeps the skin's label colour.
            if (LvlInfoLabelMilestone1Style == null) {
                LvlInfoLabelMilestone1Style = new GUIStyle(GUI.skin.label) {
                    font = TrajanNormal,
                    fontStyle = FontStyle.Bold,
                    fontSize = 14,
                    normal = { textColor = new Color(0.9f, 0.9f, 0.9f) }
                };
            }

            if (LvlInfoLabelMilestone2Style == null) {
                LvlInfoLabelMilestone2Style = new GUIStyle(GUI.skin.label) {
                    font = TrajanNormal,
                    fontStyle = FontStyle.Bold,
                    fontSize = 14,
                    normal = { textColor = new Color(0.6f, 0.8f, 0.6f) }
                };
            }

            if (LvlInfoLabelMilestone3Style == null) {
                LvlInfoLabelMilestone3Style = new GUIStyle(GUI.skin.label) {
                    font = TrajanNormal,
                    fontStyle = FontStyle.Bold,
                    fontSize = 14,
                    normal = { textColor = new Color(0.8f, 0.6f, 0.6f) }
                };
            }

            if (LvlInfoLabelMilestone4Style == null) {
                LvlInfoLabelMilestone4Style = new GUIStyle(GUI.skin.label) {
                    font = TrajanNormal,
                    fontStyle = FontStyle.Bold,
                    fontSize = 14,
                    normal = { textColor = new Color(0.6f, 0.6f, 0.8f) }
                };
            }

            if (LvlInfoLabelDisabledStyle == null) {
                LvlInfoLabelDisabledStyle = new GUIStyle(GUI.skin.label) {
                    font = TrajanNormal,
                    fontStyle = FontStyle.Bold,
                    fontSize = 14,
                    normal = { textColor = Color.gray }
                };
            }
        }
    }
}
