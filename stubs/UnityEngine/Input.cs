// Stand-in for UnityEngine.Input: key, mouse-button and axis state that the host sets (PressKey, SetAxis; a mouse button is KeyCode.Mouse0 + button).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Mouse0 = 323, Mouse1,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        // pressed for the next frame only
        public static void PressKey(KeyCode key) => keys.Add(key);
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);

        internal static void endFrame() => keys.Clear();

        internal static void reset()
        {
            keys.Clear();
            axes.Clear();
        }
    }
}
