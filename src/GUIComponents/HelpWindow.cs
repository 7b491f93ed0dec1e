/*
 * Draws a help panel while PendingHelpWindow is true. It dims the whole GUI, draws a grey-framed
 * dark window centred on screen with a lighter footer strip, fills a scrollable body with
 * localized text sections, and puts a close button in the footer that clears the flag. All layout
 * goes through CustomCursor's wrappers, so a gamepad press is hit-tested at the close button's
 * real screen position. Every Begin wrapper is closed in reverse order, keeping the cursor's
 * offset stack balanced.
 */
using UnityEngine;
using static BonfireSilksong.GUIStyles;

namespace BonfireSilksong.GUIComponents
{
    public class HelpWindow
    {
        /// <summary>
        /// Display does nothing while this is false, and the footer's close button sets it back to
        /// false.
        /// </summary>
        public static bool PendingHelpWindow = false;
        private const float HelpWindowWidth = 650, HelpWindowHeight = 700;
        /// <summary>
        /// The inner offset places the content 10 px from the window's top-left corner. Subtracting
        /// the outer offset from the size leaves another 10 px on the right and bottom.
        /// </summary>
        private const float HelpInnerOffset = 10, HelpOuterOffset = 20;
        /// <summary>
        /// Kept between frames so the scroll position survives each redraw.
        /// </summary>
        private static Vector2 _helpWindowScrollPos;

        public static void Display()
        {
            if (!PendingHelpWindow) return;

            // An 80%-opaque black layer over the whole GUI area sits behind the window.
            GUI.color = new Color(0, 0, 0, 0.8f);
            GUI.DrawTexture(new Rect(0, 0, BonfireGUI.Width, BonfireGUI.Height), Texture2D.whiteTexture);
            GUI.color = Color.white;

            // Centres the window. For a 1920x1080 GUI area, the window's top-left corner would be
            // (635, 190).
            float helpWindowXPos = BonfireGUI.Width / 2 - HelpWindowWidth / 2;
            float helpWindowYPos = BonfireGUI.Height / 2 - HelpWindowHeight / 2;
            // The grey rectangle is 4 px larger on every side and drawn first, so it shows as a
            // frame around the window.
            Rect helpWindowOuterRect = new(helpWindowXPos - 4, helpWindowYPos - 4, HelpWindowWidth + 8, HelpWindowHeight + 8);
            GUI.color = Color.gray;
            GUI.DrawTexture(helpWindowOuterRect, Texture2D.whiteTexture);

            Rect helpWindowRect = new(helpWindowXPos, helpWindowYPos, HelpWindowWidth, HelpWindowHeight);
            GUI.color = new Color(0.2f, 0.2f, 0.2f);
            GUI.DrawTexture(helpWindowRect, Texture2D.whiteTexture);
            GUI.color = Color.white;
            // The 60 px footer strip lies along the bottom inside the window and is drawn over the
            // dark background.
            float footerHeight = 60;
            float footerY = helpWindowYPos + HelpWindowHeight - footerHeight;
            GUI.color = new Color(0.3f, 0.3f, 0.3f);
            Rect footerRect = new(helpWindowXPos, footerY, HelpWindowWidth, footerHeight);
            GUI.DrawTexture(footerRect, Texture2D.whiteTexture);
            GUI.color = Color.white;

            // Inside the group, coordinates are relative to the window. The content area is at
            // (10, 10) with size 630x620, where 700 minus 60 minus 20 gives 620, ending 10 px
            // above the footer.
            CustomCursor.BeginGroup(helpWindowRect);
            CustomCursor.BeginArea(new Rect(HelpInnerOffset, HelpInnerOffset, helpWindowRect.width - HelpOuterOffset, helpWindowRect.height - footerHeight - HelpOuterOffset));
            DrawHelpContent();
            CustomCursor.EndArea();
            // The footer area spans the full window width, starting 640 px down inside the group.
            CustomCursor.BeginArea(new Rect(0, helpWindowRect.height - footerHeight, helpWindowRect.width, footerHeight));
            DrawHelpFooter();
            CustomCursor.EndArea();
            // The group is ended last because it was begun first. Each End restores the cursor
            // offset its Begin pushed.
            CustomCursor.EndGroup();
        }

        /// <summary>
        /// Lays out all help text in one scroll view with three boxes: general help, hotkeys and
        /// leveling first, then teleport, then settings.
        /// </summary>
        private static void DrawHelpContent()
        {
            Localization l = Localization.Loc;

            // Triggers scroll this view through the wrapper, and the adjusted position is stored
            // back.
            _helpWindowScrollPos = CustomCursor.BeginScrollView(_helpWindowScrollPos);
            GUILayout.BeginVertical("box");
            // The title is tinted orange, and the previous colour is restored right after it.
            Color oldColor = GUI.color;
            GUI.color = new Color(1f, 0.7f, 0.2f);
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            // The title key contains a named value that Get fills in.
            GUILayout.Label(l.Get("help.title", ("modversionnumber", Bonfire.ModVersion)), BenchListAreaLabelStyle);
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUI.color = oldColor;
            GUILayout.Label(l.Get("help.text"));

            GUILayout.Space(HelpInnerOffset);
            // Heading styles step down from SettingsHeader to SettingsHeader4 to show the nesting
            // of sections.
            GUILayout.Label(l.Get("help.guihotkeys.title"), SettingsHeader2);
            GUILayout.Space(HelpInnerOffset);
            GUILayout.Label(l.Get("help.guihotkeys.general.title"), SettingsHeader3);
            GUILayout.Label(l.Get("help.guihotkeys.general.text"));
            GUILayout.Label(l.Get("help.guihotkeys.benchteleport.title"), SettingsHeader3);
            GUILayout.Label(l.Get("help.guihotkeys.benchteleport.text"));
            GUILayout.Label(l.Get("help.guihotkeys.gamepad.title"), SettingsHeader3);
            GUILayout.Label(l.Get("help.guihotkeys.gamepad.text"));

            GUILayout.Space(HelpInnerOffset);
            GUILayout.Label(l.Get("help.goodtoknow.title"), SettingsHeader2);
            GUILayout.Space(HelpInnerOffset);
            GUILayout.Label(l.Get("help.goodtoknow.text"));

            GUILayout.Space(25);
            GUILayout.Label(l.Get("help.leveling.title"), SettingsHeader);
            GUILayout.Space(HelpInnerOffset);
            GUILayout.Label(l.Get("help.leveling.general.title"), SettingsHeader2);
            GUILayout.Label(l.Get("help.leveling.general.text"));

            GUILayout.Space(HelpInnerOffset);
            GUILayout.Label(l.Get("help.leveling.stats.title"), SettingsHeader2);
            GUILayout.Label(l.Get("help.leveling.stats.globalbuffs.title"), SettingsHeader3);
            GUILayout.Label(l.Get("help.leveling.stats.globalbuffs.text"));
            GUILayout.Label(l.Get("help.leveling.stats.currencymultiplier.title"), SettingsHeader4);
            GUILayout.Label(l.Get("help.leveling.stats.currencymultiplier.text"));
            GUILayout.Label(l.Get("help.leveling.stats.attributes.title"), SettingsHeader3);
            GUILayout.Label(l.Get("help.leveling.stats.attributes.text"));
            GUILayout.Label(l.Get("help.leveling.stats.primary.title"), SettingsHeader4);
            GUILayout.Label(l.Get("help.leveling.stats.primary.text"));
            GUILayout.Label(l.Get("help.leveling.stats.intelligence1.title"), SettingsHeader4);
            GUILayout.Label(l.Get("help.leveling.stats.intelligence1.text"));
            GUILayout.Label(l.Get("help.leveling.stats.resilience1.title"), SettingsHeader4);
            GUILayout.Label(l.Get("help.leveling.stats.resilience1.text"));
            GUILayout.Label(l.Get("help.leveling.stats.wisdom1.title"), SettingsHeader4);
            GUILayout.Label(l.Get("help.leveling.stats.wisdom1.text"));
            GUILayout.Label(l.Get("help.leveling.stats.luck1.title"), SettingsHeader4);
            GUILayout.Label(l.Get("help.leveling.stats.luck1.text"));

            GUILayout.Space(HelpInnerOffset);
            GUILayout.Label(l.Get("help.leveling.milestones.title"), SettingsHeader3);
            GUILayout.Label(l.Get("help.leveling.milestones.text1"));
            GUILayout.Label(l.Get("help.leveling.milestones.text2"));
            GUILayout.Label(l.Get("help.leveling.milestones.strength.title"), SettingsHeader4);
            GUILayout.Label(l.Get("help.leveling.milestones.strength.text"));
            GUILayout.Label(l.Get("help.leveling.milestones.dexterity.title"), SettingsHeader4);
            GUILayout.Label(l.Get("help.leveling.milestones.dexterity.text"));
            GUILayout.Label(l.Get("help.leveling.milestones.intelligence.title"), SettingsHeader4);
            GUILayout.Label(l.Get("help.leveling.milestones.intelligence.text"));
            GUILayout.Label(l.Get("help.leveling.milestones.artifice.title"), SettingsHeader4);
            GUILayout.Label(l.Get("help.leveling.milestones.artifice.text"));
            GUILayout.Label(l.Get("help.leveling.milestones.resilience.title"), SettingsHeader4);
            GUILayout.Label(l.Get("help.leveling.milestones.resilience.text"));
            GUILayout.Label(l.Get("help.leveling.milestones.wisdom.title"), SettingsHeader4);
            GUILayout.Label(l.Get("help.leveling.milestones.wisdom.text"));
            GUILayout.Label(l.Get("help.leveling.milestones.luck.title"), SettingsHeader4);
            GUILayout.Label(l.Get("help.leveling.milestones.luck.text"));
            // Closes the first box, which holds the general help, hotkeys, good-to-know notes and
            // leveling sections.
            GUILayout.EndVertical();

            GUILayout.Space(15);
            // The second box covers bench teleporting: unlocking, usage and extra details.
            GUILayout.BeginVertical("box");
            GUILayout.Label(l.Get("help.teleport.title"), SettingsHeader);
            GUILayout.Label(l.Get("help.teleport.text"));

            GUILayout.Space(HelpInnerOffset);
            GUILayout.Label(l.Get("help.teleport.unlock.title"), SettingsHeader2);
            GUILayout.Label(l.Get("help.teleport.unlock.text"));
            GUILayout.Label(l.Get("help.teleport.unlock.usage.title"), SettingsHeader3);
            GUILayout.Label(l.Get("help.teleport.unlock.usage.text"));

            GUILayout.Space(HelpInnerOffset);
            GUILayout.Label(l.Get("help.teleport.extradetails.title"), SettingsHeader2);
            GUILayout.Label(l.Get("help.teleport.extradetails.mapscreen.title"), SettingsHeader3);
            GUILayout.Label(l.Get("help.teleport.extradetails.mapscreen.text"));
            GUILayout.Label(l.Get("help.teleport.extradetails.styles.title"), SettingsHeader3);
            GUILayout.Label(l.Get("help.teleport.extradetails.styles.text"));
            GUILayout.Label(l.Get("help.teleport.extradetails.benchunlocking.title"), SettingsHeader3);
            GUILayout.Label(l.Get("help.teleport.extradetails.benchunlocking.text"));
            GUILayout.Label(l.Get("help.teleport.extradetails.benchavailability.title"), SettingsHeader3);
            GUILayout.Label(l.Get("help.teleport.extradetails.benchavailability.text"));
            GUILayout.EndVertical();

            GUILayout.Space(15);
            // The third box covers the settings: the custom cursor, debug and crest unlocking.
            GUILayout.BeginVertical("box");
            GUILayout.Label(l.Get("help.settings.title"), SettingsHeader);
            GUILayout.Label(l.Get("help.settings.text"));

            GUILayout.Space(HelpInnerOffset);
            GUILayout.Label(l.Get("help.settings.customcursor.title"), SettingsHeader2);
            GUILayout.Label(l.Get("help.settings.customcursor.text"));

            GUILayout.Label(l.Get("help.settings.debug.title"), SettingsHeader2);
            GUILayout.Label(l.Get("help.settings.debug.text"));

            GUILayout.Label(l.Get("help.settings.crestunlock.title"), SettingsHeader2);
            GUILayout.Label(l.Get("help.settings.crestunlock.text"));
            GUILayout.Label(l.Get("help.settings.crestunlock.chapelaccess.title"), SettingsHeader3);
            GUILayout.Label(l.Get("help.settings.crestunlock.chapelaccess.text"));
            GUILayout.Label(l.Get("help.settings.crestunlock.slots.title"), SettingsHeader3);
            GUILayout.Label(l.Get("help.settings.crestunlock.slots.text"));
            GUILayout.EndVertical();

            // Must pair with the BeginScrollView above so the cursor's pushed offset is popped.
            CustomCursor.EndScrollView();
        }

        /// <summary>
        /// Flexible spaces on all sides centre the 160x35 button both horizontally and vertically
        /// in the 60 px footer.
        /// </summary>
        private static void DrawHelpFooter()
        {
            GUILayout.BeginVertical();
            GUILayout.FlexibleSpace();
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            // A mouse click or a gamepad press on the button clears the flag, and Display then
            // returns early on the next GUI pass.
            if (CustomCursor.Button("Close window", CrestUnlockButtonStyle, GUILayout.Width(160), GUILayout.Height(35)))
            {
                PendingHelpWindow = false;
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.EndVertical();
        }


    }
}
