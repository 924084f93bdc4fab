// Part of the stand-in for the Unity engine: Time, Input, Touch, Screen, TouchScreenKeyboard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeExact;
        static float m_timeScale = 1f;

        public static float time => (float)timeExact;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }

        public static float timeScale
        {
            get => m_timeScale;
            set => m_timeScale = value < 0f ? 0f : value;
        }
    }

    public struct Touch
    {
        public Touch(int fingerId, Vector2 position, Vector2 deltaPosition, TouchPhase phase)
        {
            this.fingerId = fingerId;
            this.position = position;
            this.deltaPosition = deltaPosition;
            this.phase = phase;
        }

        public int fingerId { get; }
        public Vector2 position { get; }
        public Vector2 deltaPosition { get; }
        public TouchPhase phase { get; }
    }

    // Fed by the host (Engine.SetTouches, Engine.PressKey) for one frame.
    public static class Input
    {
        internal static Touch[] touches = new Touch[0];
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touches.Length) throw new ArgumentException("Index out of bounds.");
            return touches[index];
        }

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1280 by 720 unless the engine sets it; Unity reports the actual window or device
        /// size.
        /// </summary>
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    }

    // The on-screen keyboard: Engine.Type puts text into the open one and closes it (done).
    public class TouchScreenKeyboard
    {
        internal static TouchScreenKeyboard open;

        TouchScreenKeyboard(string text) { this.text = text ?? ""; }

        public string text { get; set; }
        public bool done { get; internal set; }
        public bool wasCanceled { get; internal set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType,
            bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
        {
            // Only the initial text is used; the keyboard type, autocorrection, multiline, secure,
            // alert and placeholder arguments are ignored.
            open = new TouchScreenKeyboard(text);
            return open;
        }
    }
}
