// Stand-in for InControl, the game's input library: the device, controls and actions the plug-in
// reads. The host sets their values to play a gamepad; a press lasts one frame (WasPressed).
namespace InControl
{
    public class PlayerAction
    {
        public bool Enabled = true, IsPressed;
        private int _pressedFrame = -1;
        public bool WasPressed => _pressedFrame == UnityEngine.Time.frameCount;
        /// <summary>Presses the action during the next frame, as Input.Press does for keys.</summary>
        public void Press() => _pressedFrame = UnityEngine.Time.frameCount + 1;
    }
    public class InputControl { public float Value; public bool IsPressed; }
    public class InputDevice
    {
        public InputControl RightStickX = new(), RightStickY = new(), LeftTrigger = new(), RightTrigger = new(), Action1 = new();
    }
}
