// Stand-in for Unity's legacy Input (Unity engine API, not available here): no device is plugged in, so axes read 0 and buttons are up; the host can press a key.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None, F1, F2, F3, F4 }

    public static class Input
    {
        static readonly Dictionary<KeyCode, int> _PressedFrame = new Dictionary<KeyCode, int>();

        // Stand-in only: the key goes down during the next frame that runs.
        public static void PressKey(KeyCode key) { _PressedFrame[key] = Time.frameCount + 1; }

        public static bool GetKeyDown(KeyCode key) => _PressedFrame.TryGetValue(key, out int f) && f == Time.frameCount;
        public static float GetAxis(string axisName) => 0f;
        public static float GetAxisRaw(string axisName) => 0f;
        public static bool GetButton(string buttonName) => false;
        public static bool GetButtonDown(string buttonName) => false;
    }
}
