// Stand-in for the Unity engine's platform services (UnityEngine, UnityEngine.SceneManagement):
// Debug, Application, Screen, Cursor, PlayerPrefs, Input, scenes. Written from the game's callers;
// the Set* calls on Input are the host's side.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
        /// <summary>
        /// DrawRay and DrawLine draw nothing in this stub, while Unity shows the line in the Scene
        /// view for debugging.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0) { }
    }

    public static class Application
    {
        /// <summary>
        /// Always false here, whereas Unity returns true on mobile platforms such as Android and
        /// iOS.
        /// </summary>
        public static bool isMobilePlatform => false;
        public static int targetFrameRate { get; set; } = -1;
        public static void OpenURL(string url) => Host.OpenedUrls.Add(url);
        public static void Quit() => Host.QuitRequested = true;
    }

    public struct Resolution { public int width, height; }

    public static class Screen
    {
        static Screen() => Host.Resets += () => { width = 1280; height = 720; fullScreen = false; };
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen { get; private set; }
        /// <summary>
        /// Fixed at 1280 by 720 here, even after SetResolution, whereas Unity reports the display's
        /// actual current resolution.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = 1280, height = 720 };
        /// <summary>
        /// The new size applies at once here, whereas Unity applies a resolution change when the
        /// current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
        static PlayerPrefs() => Host.Resets += prefs.Clear;
        public static bool HasKey(string key) => prefs.ContainsKey(key);
        public static void DeleteKey(string key) => prefs.Remove(key);
        public static void DeleteAll() => prefs.Clear();
        /// <summary>
        /// Does nothing here because prefs live only in memory, whereas Unity writes them to
        /// persistent storage.
        /// </summary>
        public static void Save() { }
        public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => prefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static void SetFloat(string key, float value) => prefs[key] = value;
        public static void SetString(string key, string value) => prefs[key] = value;
    }

    public enum KeyCode { None, Escape, Space, Return, LeftShift, F, V, W, A, S, D, H, E }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Input() => Host.Resets += () => { held.Clear(); down.Clear(); up.Clear(); axes.Clear(); touches = new Touch[0]; mousePosition = Vector3.zero; };

        public static Touch[] touches { get; private set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static Vector3 mousePosition { get; private set; }

        public static bool GetKey(KeyCode key) => held.Contains("key:" + key);
        public static bool GetKeyDown(KeyCode key) => down.Contains("key:" + key);
        public static bool GetKeyUp(KeyCode key) => up.Contains("key:" + key);
        public static bool GetButton(string name) => held.Contains(name);
        public static bool GetButtonDown(string name) => down.Contains(name);
        public static bool GetButtonUp(string name) => up.Contains(name);
        public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0f;
        public static float GetAxisRaw(string name) => GetAxis(name);

        // Host side: a press holds until released; its Down lasts the next frame only.
        public static void SetKey(KeyCode key, bool pressed) => Set("key:" + key, pressed);
        public static void SetButton(string name, bool pressed) => Set(name, pressed);
        public static void SetAxis(string name, float value) => axes[name] = value;
        public static void SetTouches(params Touch[] t) => touches = t;
        public static void SetMousePosition(Vector3 p) => mousePosition = p;
        static void Set(string id, bool pressed)
        {
            if (pressed && held.Add(id)) down.Add(id);
            if (!pressed && held.Remove(id)) up.Add(id);
        }
        internal static void EndFrame() { down.Clear(); up.Clear(); }
    }

    public sealed class AsyncOperation : YieldInstruction
    {
        internal string scene;
        public bool allowSceneActivation { get; set; } = true;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static string active = "";
        static string pending;
        static AsyncOperation loading;
        static SceneManager() => Host.Resets += () => { active = ""; pending = null; loading = null; };

        public static Scene GetActiveScene() => new Scene { name = active };
        public static void LoadScene(string name) => pending = name;
        public static AsyncOperation LoadSceneAsync(string name) => loading = new AsyncOperation { scene = name };

        // Host side: a load finishes at the end of the frame; an async one holds at 0.9 until
        // allowSceneActivation.
        internal static void EndFrame()
        {
            if (loading != null)
            {
                // Progress jumps straight to 0.9 or 1 here, whereas Unity raises it gradually as
                // the scene loads.
                loading.progress = loading.allowSceneActivation ? 1f : 0.9f;
                if (loading.allowSceneActivation) { pending = loading.scene; loading.isDone = true; loading = null; }
            }
            if (pending == null) return;
            string name = pending;
            pending = null;
            foreach (GameObject g in Host.objects.ToArray())
                if (g.transform.parent == null && !g.keep) Host.DestroyNow(g);
            active = name;
            if (Host.scenes.TryGetValue(name, out Action build)) build();
        }
    }
}
