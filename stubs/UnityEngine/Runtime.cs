// Stand-in for the Unity engine: time, input, screen, application and layer services, fed by the host. Not the engine; enough for the game's scripts to run.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// The length of the step being run: the frame's in Update, the physics step's in FixedUpdate.
        /// </summary>
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get { return 0.02f; } }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Joystick1Button0 = 350
    }

    public static class Input
    {
        internal static bool mouse0;
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> heldLastFrame = new HashSet<KeyCode>();

        public static bool GetMouseButton(int button)
        {
            return button == 0 && mouse0;
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        /// <summary>
        /// True only in the frame the key went down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return held.Contains(key) && !heldLastFrame.Contains(key);
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; }
        public static int height { get; internal set; }
        public static bool fullScreen { get; set; }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; }
        public static string loadedLevelName { get; internal set; }
        public static string persistentDataPath { get; internal set; }

        public static void Quit()
        {
            EngineHost.quitRequested = true;
        }

        public static void OpenURL(string url)
        {
            Console.WriteLine("[OpenURL] " + url);
        }
    }

    public struct LayerMask
    {
        internal static string[] names = new string[32];

        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < 32 && names[layer] != null ? names[layer] : string.Empty;
        }
    }
}
