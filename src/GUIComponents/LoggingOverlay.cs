/*
 * Collects log lines from the "Bonfire-Silksong" source when debug logs are on, and shows them in
 * a bordered box at the right edge of the screen. LogEvent filters and formats each event, then
 * adds it to a pending queue under a lock. Update moves pending lines into the main queue, trims
 * it to 2000 and, in the short view, rebuilds the text of the newest 30. Display draws either that
 * text or a scroll view that draws only the visible rows and stays pinned to the bottom while the
 * player is there. Update has to run before Display for the short view's text to be current.
 */
using BepInEx.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace BonfireSilksong.GUIComponents
{
    /// <summary>
    /// Implementing ILogListener lets BepInEx hand every log event to LogEvent; the filtering all
    /// happens there.
    /// </summary>
    public class LoggingOverlay : ILogListener
    {
        /// <summary>
        /// MaxMessages limits the short view only; MaxMessagesExtended caps both queues, so the
        /// extended view can scroll back over at most 2000 lines.
        /// </summary>
        public const int MaxMessages = 30;
        public const int MaxMessagesExtended = 2000;

        private const float Width = 700f;
        private const float Height = 500f;

        /// <summary>
        /// Border thickness; the doubled value covers one border on each side of the inner box.
        /// </summary>
        private const float BoxOffset = 5f;
        private const float BoxOffsetDoubled = BoxOffset * 2f;

        // Layout constants for extended log view
        private const float TitleHeight = 45f;        // height of the "# Extended Logs" header
        /// <summary>
        /// Used both for the scroll content height and for each label's y position, so the two stay
        /// in step.
        /// </summary>
        private const float LineHeight = 20f;          // height of each log line
        private const float ScrollbarWidth = 30f;      // reserved width for vertical scrollbar
        /// <summary>
        /// A scroll position within 40 px of the maximum counts as "at bottom".
        /// </summary>
        private const float BottomScrollThreshold = 40f; // how close to bottom before re-locking

        /// <summary>
        /// Filled by LogEvent and drained by Update, both under a lock on this queue; _messages
        /// holds the drained lines that are actually drawn.
        /// </summary>
        private readonly Queue<string> _pendingMessages = new Queue<string>();
        private readonly Queue<string> _messages = new Queue<string>();
        private readonly StringBuilder _logBuilder = new StringBuilder();
        
        private bool _colorsInitialized = false;
        private Color _textColor;
        private Color _bgColor;
        private Color _borderColor;
        private string _logText = "";

        /// <summary>
        /// Starts false, so opening the extended view with more than two lines beyond the visible
        /// 455 px leaves it at the top until the player scrolls down (e.g. 100 lines: maxScroll
        /// 1545, position 0, not within 40).
        /// </summary>
        private bool _followBottom = false;
        // Stores the current scroll offset written by the ScrollView, so a manual
        // scroll position is preserved and FollowBottom can re-lock when the player returns.
        private Vector2 _loggingWindowScrollPos;


        /// <summary>
        /// The three setters below keep at most one of these two flags true; both false hides the
        /// overlay's content choice.
        /// </summary>
        public bool DisplayLogs { get; private set; } = false;
        public bool DisplayExtendedLogs { get; private set; } = false;

        public void SetLogsDisplay()
        {
            DisplayLogs = true;
            DisplayExtendedLogs = false; 
        }

        public void SetExtendedLogsDisplay()
        {
            DisplayExtendedLogs = true;
            DisplayLogs = false; 
        }

        public void DisableLogsDisplay()
        {
            DisplayLogs = false;
            DisplayExtendedLogs = false; 
        }

        /// <summary>
        /// Drops everything while DebugLogs is off, anything from another source, and levels
        /// carrying none of the Debug, Info or Error flags.
        /// </summary>
        public void LogEvent(object sender, LogEventArgs eventArgs)
        {
            if (!Bonfire.Instance.Status.DebugLogs) return;
            // Filter if not from Bonfire
            if (eventArgs.Source == null || eventArgs.Source.SourceName != Bonfire.ModName)
                return;

            // Filter by severity. HasFlag checks catch combined-flag messages that exact equality would miss.
            if (!eventArgs.Level.HasFlag(LogLevel.Debug) && !eventArgs.Level.HasFlag(LogLevel.Info) && !eventArgs.Level.HasFlag(LogLevel.Error))
                return;

            // Format log strings once on arrival, not every frame
            string formattedMsg;
            // Line breaks are replaced only if the extended view is set when the message arrives;
            // lines logged in the short view keep their breaks and can spill past their 20 px row
            // later.
            if (DisplayExtendedLogs)
            {
                // "\r\n" is replaced first so a Windows line break becomes one space rather than
                // two.
                formattedMsg = eventArgs.Data?.ToString()?.Replace("\r\n", " ").Replace("\n", " ") ?? "";
            }
            else
            {
                formattedMsg = eventArgs.Data?.ToString() ?? "";
            }

            // If Update stops running, the pending queue keeps only the newest 2000 lines by
            // dropping the oldest.
            lock (_pendingMessages)
            {
                _pendingMessages.Enqueue(formattedMsg);
                while (_pendingMessages.Count > MaxMessagesExtended) _pendingMessages.Dequeue();
            }
        }

        // Triggered via BonfireGUI's MonoBehaviour Update()
        public void Update()
        {
            // Swap pending messages into the main queue safely
            lock (_pendingMessages)
            {
                while (_pendingMessages.Count > 0)
                {
                    _messages.Enqueue(_pendingMessages.Dequeue());
                }
            }

            while (_messages.Count > MaxMessagesExtended) _messages.Dequeue();

            // The extended view reads _messages directly in Display, so no text needs rebuilding.
            if (DisplayExtendedLogs) return;

            _logBuilder.Clear();
            int startIndex = Mathf.Max(0, _messages.Count - MaxMessages);
            foreach (var msg in System.Linq.Enumerable.Skip(_messages, startIndex))
            {
                _logBuilder.AppendLine(msg);
            }
            _logText = _logBuilder.ToString();
        }

        /// <summary>
        /// Empties all buffers; the display flags are left unchanged.
        /// </summary>
        public void Dispose()
        {
            lock (_pendingMessages)
            {
                _pendingMessages.Clear();
            }
            _messages.Clear();
            _logBuilder.Clear();
            _logText = "";
        }

        // Triggered via BonfireGUI's OnGUI
        public void Display()
        {
            if (!_colorsInitialized)
            {
                _textColor = new Color(1.0f, 1.0f, 1.0f);
                _bgColor = new Color(0.2f, 0.2f, 0.2f);
                _borderColor = new Color(0.5f, 0.5f, 0.5f);
                _colorsInitialized = true;
            }

            // Right-aligns the box: if BonfireGUI.Width were 1920, the border starts at 1920 − 700
            // − 10 = 1210 and the content at 1215.
            float boxLeft = BonfireGUI.Width - Width - BoxOffsetDoubled;
            float contentLeft = BonfireGUI.Width - Width - BoxOffset;

            // Draw white border
            GUI.color = _borderColor;
            // The border rect starts at y 0 and is 10 px larger both ways, so the inner box sits 5
            // px in on every side.
            GUI.DrawTexture(new Rect(boxLeft, 0, Width + BoxOffsetDoubled, Height + BoxOffsetDoubled), Texture2D.whiteTexture);

            // Draw black inner box
            GUI.color = _bgColor;
            GUI.DrawTexture(new Rect(contentLeft, BoxOffset, Width, Height), Texture2D.whiteTexture);

            GUI.color = _textColor;
            // Everything drawn after this uses coordinates relative to the inner box's top-left
            // corner.
            GUILayout.BeginArea(new Rect(contentLeft, BoxOffset, Width, Height));

            if (!DisplayExtendedLogs)
            {
                // --- BASIC (CONDENSED) LOG VIEW ---
                GUILayout.BeginVertical();
                GUILayout.Label($"# Logs --- Displays up to {MaxMessages} Info/Debug/Error messages.");
                GUILayout.Label(_logText);
                GUILayout.EndVertical();
                // Each branch closes the area itself, so any new branch must also call EndArea.
                GUILayout.EndArea();
            }
            else
            {
                // --- EXTENDED (DETAILED) LOG VIEW ---
                GUILayout.Label($"# Extended Logs --- Displays up to {MaxMessagesExtended} Info/Debug/Error messages.");

                const float viewHeight = Height - TitleHeight; // ~455 px — height of visible scroll window

                // Visible scroll window placed below the header
                Rect scrollViewRect = default;
                // Placed 45 px down, below the header label, inside the area's local coordinates.
                scrollViewRect = new Rect(0f, TitleHeight, Width, viewHeight);

                // Scrollable content height equals number of messages × line height
                float contentHeight = _messages.Count * LineHeight;

                // Content rect is full messages height so the scrollbar thumb reflects reality
                float maxScroll = Mathf.Max(0, contentHeight - viewHeight);

                // Content rect is as wide as the area minus room for the vertical scrollbar.
                var contentRect = new Rect(0f, 0f, Width - ScrollbarWidth, contentHeight);

                // Move scroll position to the bottom before the lines are drawn
                if (_followBottom)
                    _loggingWindowScrollPos.y = maxScroll;

                // Pass the current scroll position in and store the one the ScrollView returns
                _loggingWindowScrollPos = GUI.BeginScrollView(scrollViewRect, _loggingWindowScrollPos, contentRect);

                // Virtualization: exact calculation of visible items
                int firstVisible = Mathf.Max(0, Mathf.FloorToInt(_loggingWindowScrollPos.y / LineHeight) - 1);
                int visibleCount = Mathf.CeilToInt(viewHeight / LineHeight) + 2;
                int lastVisible = Mathf.Min(_messages.Count, firstVisible + visibleCount);

                for (int i = firstVisible; i < lastVisible; i++)
                {
                    // Each row is drawn at its absolute content y (i × 20), so skipped rows leave
                    // no gap in position.
                    GUI.Label(new Rect(0f, i * LineHeight, contentRect.width, LineHeight), _messages.ElementAt(i));
                }

                GUI.EndScrollView();

                // Re-detect scroll state AFTER the scroll view so _followBottom reflects
                // where the player actually is right now, not last frame. This means:
                // - Scrolling up -> FollowBottom turns off even with new messages arriving.
                // - Scrolling back to bottom -> FollowBottom turns back on automatically.
                bool userAtBottom = _loggingWindowScrollPos.y >= maxScroll - BottomScrollThreshold;
                _followBottom = userAtBottom;

                GUILayout.EndArea();
            }
        }
    }
}
