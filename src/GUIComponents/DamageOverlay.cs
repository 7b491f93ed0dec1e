/*
 * Draws a small fixed-size box showing the last hit's source, its tool or skill, and its damage
 * before and after modification. UpdateData writes all four values into one static tuple, and
 * Display reads that tuple on each GUI pass, so the box shows the latest values until the next
 * update.
 */
using UnityEngine;

namespace BonfireSilksong.GUIComponents
{
    public class DamageOverlay
    {
        public const float Width = 250;
        public const float Height = 70;
        public const float BoxOffset = 5;
        private const float TopLeftX = 200, TopLeftY = 5;
        /// <summary>
        /// Total border thickness added to each dimension, one BoxOffset per side.
        /// </summary>
        private const float BoxOffsetDoubled = 2 * BoxOffset;

        /// <summary>
        /// Until UpdateData is first called, the two strings are null and show as "-", and both
        /// numbers show as 0.
        /// </summary>
        private static (string Source, string ToolSkill, int Vanilla, int Modified) _dpsData;
        private static bool _colorsInitialized = false;
        private static Color _textColor, _bgColor, _borderColor;

        /// <summary>
        /// At the default position, the grey border covers (195, 0) with size 260x80. The dark
        /// background covers (200, 5) with size 250x70, leaving a 5 px frame.
        /// </summary>
        public static void Display(float x = TopLeftX, float y = TopLeftY)
        {
            // The colours are created once, on the first call. GUI.color is left white after
            // drawing so the labels render in the text colour.
            if (!_colorsInitialized)
            {
                _textColor = new Color(1f, 1f, 1f);
                _bgColor = new Color(0.2f, 0.2f, 0.2f);
                _borderColor = new Color(0.5f, 0.5f, 0.5f);
                _colorsInitialized = true;
            }
            GUI.color = _borderColor;
            GUI.DrawTexture(new Rect(x - BoxOffset, y - BoxOffset, Width + BoxOffsetDoubled, Height + BoxOffsetDoubled), Texture2D.whiteTexture);
            GUI.color = _bgColor;
            GUI.DrawTexture(new Rect(x, y, Width, Height), Texture2D.whiteTexture);
            GUI.color = _textColor;

            GUILayout.BeginArea(new Rect(x, y, Width, Height));
            GUILayout.BeginVertical();
            GUILayout.Label($"  Source: {_dpsData.Source ?? "-"}");
            GUILayout.Label($"  Tool/Skill: {_dpsData.ToolSkill ?? "-"}");
            GUILayout.BeginHorizontal();
            GUILayout.Label($"  Vanilla: {_dpsData.Vanilla}");
            GUILayout.Space(15);
            GUILayout.Label($"  Modded: {_dpsData.Modified}");
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
            GUILayout.EndArea();
        }

        /// <summary>
        /// Overwrites all four fields together, so no mix of old and new values is ever shown. A
        /// null source or tool is shown as "-".
        /// </summary>
        public static void UpdateData(string source, string tool, int damage, int damageUpdated)
        {
            _dpsData.Source = source;
            _dpsData.ToolSkill = tool;
            _dpsData.Vanilla = damage;
            _dpsData.Modified = damageUpdated;
        }
    }
}
