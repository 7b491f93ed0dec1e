/*
 * IMGUI helpers draw the level-up screen's stat buttons and fixed-size labels. Clicking a stat
 * button raises that stat through LevelingSystem. This happens only when CanLevelUp allows it, for
 * a free level or for rosariesToLvlUp, and only while the hero is at a bench.
 */
using BonfireSilksong.Leveling;
using BonfireSilksong.GUIComponents;
using UnityEngine;

namespace BonfireSilksong.Leveling.UI
{
    public static class Components
    {
        public static void StatButton(string statName, string displayValue, bool gotFreeLevel, PlayerStatus s, int rosariesToLvlUp)
        {
            // The button call comes first in the condition, so the button is drawn on every call
            // and the level-up checks run only after a click.
            if (
                CustomCursor.Button($"{statName}: {displayValue}",
                GUIStyles.ButtonStyle,
                GUILayout.Width(160f), GUILayout.Height(40f)) &&
                LevelingSystem.CanLevelUp(gotFreeLevel, rosariesToLvlUp) && 
                PlayerData.instance.atBench
               )
            {
                LevelingSystem.Instance.IncreaseStat(statName, s, rosariesToLvlUp);
            }
        }

        public static void StatLabel(string text)
        {
            GUILayout.Label(text, GUIStyles.LabelStyle, GUILayout.Width(185f), GUILayout.Height(40f));
        }

        public static void StatButtonExtended(string statName, bool gotFreeLevel, PlayerStatus s, int rosariesToLvlUp)
        {
            // The label shows only the stat name, and a null name is shown as empty.
            if (
                CustomCursor.Button($"{statName ?? ""}",
                GUIStyles.ButtonStyle,
                GUILayout.Width(160f), GUILayout.Height(40f)) &&
                LevelingSystem.CanLevelUp(gotFreeLevel, rosariesToLvlUp) && PlayerData.instance.atBench
               )
            {
                LevelingSystem.Instance.IncreaseStat(statName, s, rosariesToLvlUp);
            }
        }

        public static void StatLabelExtended(string text)
        {
            GUILayout.Label(text, GUIStyles.LabelStyle, GUILayout.Width(75f), GUILayout.Height(40f));
        }

        public static void InfoStatLabel(string text)
        {
            GUILayout.Label(text, GUIStyles.LvlInfoLabelStyle, GUILayout.Width(Constants.BoxWidth), GUILayout.Height(40f));
        }
    }
}
