/*
 * Moves an on-screen cursor with the gamepad right stick and lets a Jump or Attack press act as a
 * click on the IMGUI buttons and toggles under it. GUILayoutUtility.GetLastRect reports rectangles
 * relative to the innermost open area, group or scroll view. Each Begin wrapper therefore pushes
 * the current screen offset and adds its own origin, and each End wrapper pops it, so a control's
 * local rect can be shifted into the same space as Position. Every Begin call must be closed by
 * its End call, in reverse order, or later hit tests use the wrong offset.
 */
using System.Collections.Generic;
using BonfireSilksong.Teleport;
using InControl;
using UnityEngine;

namespace BonfireSilksong.GUIComponents
{
    public static class CustomCursor
    {
        /// <summary>
        /// Speed bounds in GUI pixels per second. When the stored setting falls outside
        /// MinSpeed..MaxSpeed, Update replaces it with BaseSpeed.
        /// </summary>
        public const int BaseSpeed = 400;
        public const int MinSpeed = 50;
        public const int MaxSpeed = 1000;
        /// <summary>
        /// Half the drawn side: the cursor texture is drawn as a 40x40 square centred on Position.
        /// </summary>
        public const int CursorSize = 20;
        /// <summary>
        /// Position is in GUI coordinates, with y growing downward, and starts at the centre of the
        /// BonfireGUI area.
        /// </summary>
        public static Vector2 Position = new(BonfireGUI.Width / 2f, BonfireGUI.Height / 2f);
        public static int CursorSpeed = 500;
        /// <summary>
        /// Sum of the origins of all wrapper areas, groups and scroll views that are currently
        /// open. Adding it to a local control rect gives that control's screen rect.
        /// </summary>
        private static Vector2 _currentOffset = Vector2.zero;
        /// <summary>
        /// Holds the offset from before each open wrapper. A non-empty stack outside a bench means
        /// a Begin was left without its End.
        /// </summary>
        private static readonly Stack<Vector2> _offsetStack = new();
        private const int CursorTextureSize = 16;
        private static Texture2D _cursorTexture;

        public static void DrawCustomCursor()
        {
            // Only drawn while a controller is attached. The texture is built on first use and
            // then reused.
            if (!GameManager.instance.inputHandler.gameController.IsAttached) return;
            if (_cursorTexture == null)
            {
                _cursorTexture = CreateCursorTexture();
            }

            GUI.color = Color.white;
            GUI.DrawTexture(new Rect(Position.x - CursorSize, Position.y - CursorSize, CursorSize * 2, CursorSize * 2), _cursorTexture);
        }

        /// <summary>
        /// Drops all saved offsets so that the next frame starts from zero, whatever wrappers were
        /// left unbalanced.
        /// </summary>
        public static void ResetCursorStack()
        {
            _currentOffset = Vector2.zero;
            _offsetStack.Clear();
        }

        public static void ResetCursorPosition()
        {
            Bonfire.Log.LogDebug("[CustomCursor] Resetting position");
            Position = new Vector2(BonfireGUI.Width / 2f, BonfireGUI.Height / 2f);
        }

        public static void Update()
        {
            // After the player leaves the bench with offsets still on the stack, both the cursor
            // and the stack are reset. The next bench visit then starts centred with no stale
            // offset.
            if (!PlayerData.instance.atBench && _offsetStack.Count > 0)
            {
                ResetCursorPosition();
                ResetCursorStack();
            }

            // GUI is drawn even when not in a scene, so return
            if (GameManager.instance?.inputHandler?.inputActions == null) return;
            // If not controller attached, return
            if (!GameManager.instance.inputHandler.gameController.IsAttached) return;

            InputDevice device = GameManager.instance.inputHandler.inputActions.ActiveDevice;

            // Read right stick
            float rightStickX = device.RightStickX.Value;
            float rightStickY = device.RightStickY.Value;

            // The speed is re-read from the settings every frame. An out-of-range value such as 30
            // is written back as 400.
            CursorSpeed = Bonfire.Instance.Status.CustomCursorSpeed;
            if (CursorSpeed < MinSpeed || CursorSpeed > MaxSpeed)
            {
                CursorSpeed = Bonfire.Instance.Status.CustomCursorSpeed = BaseSpeed;
            }
            // Update cursor position
            Position.x += rightStickX * CursorSpeed * Time.unscaledDeltaTime;
            Position.y -= rightStickY * CursorSpeed * Time.unscaledDeltaTime;

            // Clamp
            Position.x = Mathf.Clamp(Position.x, 0, BonfireGUI.Width);
            Position.y = Mathf.Clamp(Position.y, 0, BonfireGUI.Height);
        }

        public static void BeginArea(Rect rect)
        {
            // The previous offset is saved before adding this area's origin, so EndArea can
            // restore it.
            _offsetStack.Push(_currentOffset);
            _currentOffset += rect.position;
            GUILayout.BeginArea(rect);
        }

        public static void EndArea()
        {
            GUILayout.EndArea();
            _currentOffset = _offsetStack.Pop();
        }

        public static void BeginGroup(Rect rect)
        {
            _offsetStack.Push(_currentOffset);
            _currentOffset += rect.position;
            GUI.BeginGroup(rect);
        }

        public static void EndGroup()
        {
            GUI.EndGroup();
            _currentOffset = _offsetStack.Pop();
        }

        /// <summary>
        /// Held triggers scroll this view by CursorSpeed px per second before IMGUI sees the
        /// position. The value returned must be stored by the caller for the change to persist.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPos, params GUILayoutOption[] options)
        {
            InputDevice device = GameManager.instance.inputHandler.inputActions.ActiveDevice;
            if (device.LeftTrigger.IsPressed) scrollPos.y -= CursorSpeed * Time.unscaledDeltaTime;
            if (device.RightTrigger.IsPressed) scrollPos.y += CursorSpeed * Time.unscaledDeltaTime;
            Vector2 scrollController = GUILayout.BeginScrollView(scrollPos, options);
            // Once scrollview has been initialized, do some magic to get its rect (the rect within it is meaningless for us)
            GUILayout.Label(GUIContent.none, GUILayout.Width(0), GUILayout.Height(0));
            Rect scrollViewHandleRect = GUILayoutUtility.GetLastRect();
            // The offset is the label's position minus the scroll position. Content scrolled down
            // by 100 therefore moves every computed control rect up by 100.
            Vector2 scrollViewLogicOffset = scrollViewHandleRect.position - scrollPos;
            _offsetStack.Push(_currentOffset);
            _currentOffset += scrollViewLogicOffset;
            return scrollController;
        }
        public static void EndScrollView()
        {
            // The finally block pops the offset even if EndScrollView throws, keeping the stack in
            // step.
            try
            {
                GUILayout.EndScrollView();
            }
            finally
            {
                _currentOffset = _offsetStack.Pop();
            }
        }
        /// <summary>
        /// Same as BeginScrollView, but it uses a fixed vertical correction of 104 instead of
        /// measuring a label. At scroll y 50 the added offset is (-scroll x, 54). It must still be
        /// closed with EndScrollView.
        /// </summary>
        public static Vector2 BeginScrollViewTeleportMenu(Vector2 scrollPos, params GUILayoutOption[] options)
        {
            var listCorrection = 104f;
            InputDevice device = GameManager.instance.inputHandler.inputActions.ActiveDevice;
            if (device.LeftTrigger.IsPressed) scrollPos.y -= CursorSpeed * Time.unscaledDeltaTime;
            if (device.RightTrigger.IsPressed) scrollPos.y += CursorSpeed * Time.unscaledDeltaTime;
            Vector2 scrollController = GUILayout.BeginScrollView(scrollPos, options);
            Vector2 scrollViewLogicOffset = new(-scrollPos.x, listCorrection-scrollPos.y);
            _offsetStack.Push(_currentOffset);
            _currentOffset += scrollViewLogicOffset;
            return scrollController;
        }

        /// <summary>
        /// These wrappers pass IMGUI's own result through CustomToggle, so a gamepad press over the
        /// toggle flips it.
        /// </summary>
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            bool clicked = GUILayout.Toggle(value, text, options);
            return CustomToggle(clicked);
        }

        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options)
        {
            bool clicked = GUILayout.Toggle(value, text, style, options);
            return CustomToggle(clicked);
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            bool clicked = GUILayout.Button(text, options);
            return CustomButton(clicked);
        }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            bool clicked = GUILayout.Button(text, style, options);
            return CustomButton(clicked);
        }

        /// <summary>
        /// Returns false whenever the GUI is disabled, even for a mouse click. Otherwise it returns
        /// true for a mouse click or for a gamepad press inside the control's rect.
        /// </summary>
        private static bool CustomButton(bool clicked)
        {
            if (!GUI.enabled) return false;
            if (GameManager.instance.inputHandler.gameController.IsAttached && IsCursorPressed())
            {
                Bonfire.Log.LogDebug("[CustomCursor] Pressed a GUI button");
                clicked = true;
            }
            return clicked;
        }

        /// <summary>
        /// The push and pop leave _currentOffset unchanged on return. The stored value is flipped
        /// only when a gamepad press lands on the last drawn control.
        /// </summary>
        public static bool CustomToggle(bool clicked)
        {
            if (!GUI.enabled) return false;
            
            bool originalValue = clicked;
            _offsetStack.Push(_currentOffset);
            try
            {
                if (GameManager.instance.inputHandler.gameController.IsAttached && IsCursorPressed())
                {
                    Bonfire.Log.LogDebug("[CustomCursor] Pressed a GUI toggle");
                    originalValue = !originalValue;
                }
                return originalValue;
            }
            finally
            {
                _currentOffset = _offsetStack.Pop();
            }
        }

        /// <summary>
        /// Builds a 16x16 point-filtered texture. Pixels within 1.5 of the centre (7.5, 7.5) are
        /// black, those within 4 are white, and the rest are transparent. Point filtering keeps the
        /// pixels sharp when the texture is stretched to 40x40.
        /// </summary>
        private static Texture2D CreateCursorTexture()
        {
            Texture2D tex = new Texture2D(CursorTextureSize, CursorTextureSize, TextureFormat.RGBA32, false);
            tex.filterMode = FilterMode.Point;
            tex.wrapMode = TextureWrapMode.Clamp;

            Color32[] pixels = new Color32[CursorTextureSize * CursorTextureSize];
            Color32 transparentBlack = new Color32(0, 0, 0, 0);
            Vector2 center = new Vector2(CursorTextureSize / 2f - 0.5f, CursorTextureSize / 2f - 0.5f); // 7.5,7.5

            for (int y = 0; y < CursorTextureSize; y++)
            {
                for (int x = 0; x < CursorTextureSize; x++)
                {
                    float dist = Vector2.Distance(new Vector2(x, y), center);

                    Color32 color;

                    if (dist <= 1.5f) // Center pixel
                        color = Color.black;
                    else if (dist <= 4.0f) // Circle of 8x8 pixel 
                        color = Color.white;
                    else
                        color = transparentBlack;

                    pixels[y * CursorTextureSize + x] = color;
                }
            }

            tex.SetPixels32(pixels);
            tex.Apply();

            return tex;
        }

        /// <summary>
        /// Hit-tests the last laid-out control. A button at local (10, 20) inside an area at (100,
        /// 50) is tested at screen (110, 70). While the fast-travel list is shown, presses outside
        /// the list bounds are ignored even over a control. A press counts only on the frame Jump
        /// or Attack goes down.
        /// </summary>
        private static bool IsCursorPressed()
        {
            Rect btnRect = GUILayoutUtility.GetLastRect();
            btnRect.position += _currentOffset;

            if (TeleportGUI.FastTravelDisplay)
            {
                Rect list = new(TeleportGUI.ListX, TeleportGUI.ListY, TeleportGUI.ListW, TeleportGUI.ListH);
                if (!list.Contains(Position)) return false;
            }
            HeroActions inputActions = GameManager.instance.inputHandler.inputActions;
            return btnRect.Contains(Position) && (inputActions.Jump.WasPressed || inputActions.Attack.WasPressed);
        }
    }
}
