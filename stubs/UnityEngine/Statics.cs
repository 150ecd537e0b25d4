// Stand-in for Unity's static services: Time (scaled, driven by the host's frames), Input (fed by
// the host), Application (scene loading, the save folder, quit), Debug (to standard output),
// Screen, and the plain settings classes that record what they are told.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount { get; private set; }
        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
            frameCount++;
        }
    }

    public enum KeyCode { None = 0, Tab = 9, Return = 13, Escape = 27, A = 97, B, C, D, E, F, G, H, I, K, L, M, N, O, R, S, T, W, X, Y, Z }

    /// <summary>Input as the host feeds it: keys pressed for one frame, one finger as the mouse.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> nextDown = new HashSet<KeyCode>(), nextUp = new HashSet<KeyCode>();
        static bool fingerDown, fingerWasDown, fingerNext;
        static Vector3 mouse, mouseNext;

        /// <summary>The host presses a key: down this frame, up the next.</summary>
        public static void PressKey(KeyCode k) { nextDown.Add(k); }
        /// <summary>The host moves the one finger (mouse button 0).</summary>
        public static void SetFinger(bool isDown, Vector2 position) { fingerNext = isDown; mouseNext = position; }

        internal static void BeginFrame()
        {
            down.Clear(); up.Clear();
            foreach (KeyCode k in nextUp) { held.Remove(k); up.Add(k); }
            nextUp.Clear();
            foreach (KeyCode k in nextDown) { held.Add(k); down.Add(k); nextUp.Add(k); }
            nextDown.Clear();
            fingerWasDown = fingerDown;
            fingerDown = fingerNext;
            mouse = mouseNext;
        }

        public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
        public static bool GetKeyUp(KeyCode k) { return up.Contains(k); }
        public static bool anyKey { get { return held.Count > 0 || fingerDown; } }
        public static Vector3 mousePosition { get { return mouse; } }
        public static bool GetMouseButtonDown(int b) { return b == 0 && fingerDown && !fingerWasDown; }
        public static bool GetMouseButton(int b) { return b == 0 && fingerDown; }
    }

    public enum RuntimePlatform { IPhonePlayer = 8, LinuxPlayer = 13 }
    public enum SystemLanguage { English = 10, French = 14, Unknown = 42 }

    public static class Application
    {
        /// <summary>The save folder: the environment variable GAME_SAVE_DIR, else ./save.</summary>
        public static string persistentDataPath
        {
            get
            {
                // The save folder is taken from the environment variable or the working directory
                // and created on every read, unlike Unity, which gives a fixed folder chosen by
                // the platform.
                string dir = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "save");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Always reports the Linux player, unlike Unity, which reports the platform the game
        /// actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        /// <summary>
        /// A writable field set to French here, where Unity's property is read-only and reports the
        /// system's language.
        /// </summary>
        public static SystemLanguage systemLanguage = SystemLanguage.French;
        public static string loadedLevelName { get { return Engine.LoadedScene; } }
        public static void LoadLevel(string name) { Engine.RequestScene(name); }
        public static void LoadLevel(int index) { Engine.RequestScene(Engine.SceneName(index)); }
        public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestScene(name); }
        /// <summary>
        /// Only logs the address, unlike Unity, which opens it in the system's browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
        public static void Quit() { Engine.QuitRequested = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
        /// <summary>
        /// Does nothing, unlike Unity, where it pauses the editor.
        /// </summary>
        public static void Break() { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }

    public static class Screen
    {
        /// <summary>
        /// A fixed portrait size that any code can overwrite, where Unity's values are read-only
        /// and follow the real screen.
        /// </summary>
        public static int width = 1080, height = 1920;
        public static int sleepTimeout { get; set; }
        public static bool fullScreen { get; set; }
    }

    public enum FogMode { Linear = 1 }

    public static class RenderSettings
    {
        public static bool fog;
        public static FogMode fogMode;
        public static Color fogColor, ambientLight;
        public static float fogDensity, fogStartDistance, fogEndDistance;
        public static Material skybox;
    }

    public static class QualitySettings
    {
        public static int level { get; private set; }
        public static void SetQualityLevel(int index) { level = index; }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
        public static bool pause;
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }

    public static class Handheld
    {
        /// <summary>No movie is played: the call returns at once.</summary>
        public static void PlayFullScreenMovie(string path, Color bg, FullScreenMovieControlMode mode, FullScreenMovieScalingMode scaling) { Debug.Log("PlayFullScreenMovie " + path); }
    }
    public enum FullScreenMovieControlMode { Full, CancelOnInput }
    public enum FullScreenMovieScalingMode { None, Fill }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public int value;
        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
        /// <summary>Layers are named on first use, from 8 on, as a project's user layers are.</summary>
        public static int NameToLayer(string name)
        {
            // A name not yet known gets a new layer, where Unity returns -1 for a layer that is
            // not defined.
            int i = names.IndexOf(name);
            if (i >= 0) return i;
            while (names.Count < 8) names.Add("");
            names.Add(name);
            return names.Count - 1;
        }
        public static int GetMask(params string[] layers) { int m = 0; foreach (string l in layers) m |= 1 << NameToLayer(l); return m; }
    }
}
