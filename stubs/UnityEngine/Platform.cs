// Stand-in for the Unity engine: input, screen, application, debug log, cursor, gizmos, screen capture, Java bridge.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Only part of Unity's KeyCode set is defined here; keys such as F13 to F15, Numlock and the
    /// per-joystick buttons (Joystick1Button0 onward) are absent, so code naming them will not
    /// compile against this stub.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        CapsLock = 301, RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4,
        JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
        JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14,
        JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19,
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    // State comes from the host (Set* methods); the engine calls EndFrame after every frame.
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static Touch[] touchList = new Touch[0];
        static bool mouseFromTouch;

        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta { get; private set; }
        /// <summary>
        /// Settable in this stub so the host can choose it; Unity's touchSupported is read-only and
        /// reports what the device supports.
        /// </summary>
        public static bool touchSupported { get; set; }
        public static bool simulateMouseWithTouches { get; set; } = true;

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }
        public static bool anyKey { get { return held.Count > 0; } }

        public static int touchCount { get { return touchList.Length; } }
        public static Touch GetTouch(int index) { return touchList[index]; }

        // ---- host-facing ----
        public static void SetMousePosition(Vector3 position) { mousePosition = position; }

        public static void SetMouseButton(int button, bool pressed) { SetKey(KeyCode.Mouse0 + button, pressed); }

        // Sets Down/Up flags only when the state changes.
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key)) down.Add(key);
            else if (!pressed && held.Remove(key)) up.Add(key);
        }

        public static void SetScroll(Vector2 delta) { mouseScrollDelta = delta; }

        // Replaces this frame's touches. With simulateMouseWithTouches the first touch drives mouse button 0.
        public static void SetTouches(params Touch[] list)
        {
            touchList = list == null ? new Touch[0] : (Touch[])list.Clone();
            if (!simulateMouseWithTouches) return;
            bool pressing = touchList.Length > 0 && touchList[0].phase != TouchPhase.Ended && touchList[0].phase != TouchPhase.Canceled;
            if (touchList.Length > 0) mousePosition = touchList[0].position;
            if (pressing) { if (!GetMouseButton(0)) mouseFromTouch = true; SetMouseButton(0, true); }
            else if (mouseFromTouch) { mouseFromTouch = false; SetMouseButton(0, false); }
        }

        // Clears everything (for tests that share the process).
        public static void Reset()
        {
            held.Clear(); down.Clear(); up.Clear();
            touchList = new Touch[0]; mouseFromTouch = false;
            mousePosition = Vector3.zero; mouseScrollDelta = Vector2.zero;
        }

        // End of frame: drop Down/Up flags and scroll; ended touches go, the rest stand still.
        internal static void EndFrame()
        {
            down.Clear(); up.Clear();
            mouseScrollDelta = Vector2.zero;
            List<Touch> next = new List<Touch>();
            foreach (Touch t in touchList)
            {
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) continue;
                Touch s = t;
                s.phase = TouchPhase.Stationary;
                s.deltaPosition = Vector2.zero;
                next.Add(s);
            }
            touchList = next.ToArray();
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public override string ToString() { return width + " x " + height; }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Screen
    {
        static Resolution desktop = new Resolution { width = 1920, height = 1080 };
        static Resolution[] modes;
        static ScreenOrientation locked = ScreenOrientation.AutoRotation;

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static float dpi { get; set; } = 96f;
        // The area not covered by notches; host-settable, default the whole screen.
        static Rect? safe;
        public static Rect safeArea { get { return safe ?? new Rect(0, 0, width, height); } set { safe = value; } }
        public static bool fullScreen { get; set; } = true;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;

        // The display's mode: the window size in full screen, else the desktop's (host-settable).
        public static Resolution currentResolution
        {
            get { return fullScreen ? new Resolution { width = width, height = height } : desktop; }
            set { desktop = value; }
        }

        // The display's full-screen modes; host-settable, default just the desktop mode.
        public static Resolution[] resolutions
        {
            get { return modes != null ? (Resolution[])modes.Clone() : new Resolution[] { desktop }; }
            set { modes = value; }
        }

        // AutoRotation follows the window's shape; any other value locks to it.
        public static ScreenOrientation orientation
        {
            get
            {
                if (locked != ScreenOrientation.AutoRotation) return locked;
                return width >= height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
            }
            set { locked = value; }
        }

        /// <summary>
        /// The new size and mode take effect at once here; in Unity the switch happens only after
        /// the current frame ends, so Screen.width and Screen.height keep their old values until
        /// then.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        // Host: the window (and desktop) size.
        public static void SetSize(int w, int h)
        {
            width = w;
            height = h;
            desktop = new Resolution { width = w, height = h };
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20,
        PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32, PS5 = 38,
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
        Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
        ChineseTraditional, Unknown, Hindi,
    }

    public enum ApplicationInstallMode { Unknown = 0, Store = 1, DeveloperBuild = 2, Adhoc = 3, Enterprise = 4, Editor = 5 }

    public static class Application
    {
        static string dataPath;
        static ApplicationInstallMode? install;

        // Host-settable; defaults to the desktop player of the OS we run on.
        public static RuntimePlatform platform { get; set; } =
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer :
            RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static bool isEditor { get; set; }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        /// <summary>
        /// Always true in this stub; in Unity it is false in the editor outside Play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static string version { get; set; } = "1.0";
        public static string identifier { get; set; } = "com.example.seekandfind";
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Unity fills this read-only value from the operating system; here it is guessed from the
        /// current UI culture through LanguageOf, and the host may overwrite it.
        /// </summary>
        public static SystemLanguage systemLanguage { get; set; } = LanguageOf(CultureInfo.CurrentUICulture);
        public static ApplicationInstallMode installMode
        {
            get { return install ?? (isEditor ? ApplicationInstallMode.Editor : ApplicationInstallMode.Unknown); }
            set { install = value; }
        }

        // Set by Quit (ignored in the editor, as in Unity); the host reads it.
        public static bool quitRequested;
        public static string lastOpenedURL;

        // A real folder, created on first use; host and tests may point it elsewhere.
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);
                    dataPath = Path.Combine(string.IsNullOrEmpty(root) ? Path.GetTempPath() : root, "SeekAndFind");
                }
                if (!Directory.Exists(dataPath)) Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set { dataPath = value; }
        }

        /// <summary>
        /// No browser is opened here, unlike Unity; the address is only stored in lastOpenedURL and
        /// printed.
        /// </summary>
        public static void OpenURL(string url)
        {
            lastOpenedURL = url;
            Console.Out.WriteLine("[OpenURL] " + url);
        }

        public static void Quit()
        {
            if (!isEditor) quitRequested = true;
        }

        public static bool CanStreamedLevelBeLoaded(string levelName)
        {
            return SceneUtility.GetBuildIndexByScenePath(levelName) >= 0;
        }

        static SystemLanguage LanguageOf(CultureInfo culture)
        {
            string code = culture.TwoLetterISOLanguageName;
            switch (code)
            {
                case "zh":
                    string n = culture.Name;
                    return n.Contains("Hant") || n.EndsWith("TW") || n.EndsWith("HK") || n.EndsWith("MO")
                        ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                case "nb": case "nn": case "no": return SystemLanguage.Norwegian;
                case "sr": case "hr": case "bs": return SystemLanguage.SerboCroatian;
                case "iv": return SystemLanguage.Unknown;
            }
            SystemLanguage lang;
            try
            {
                string name = CultureInfo.GetCultureInfo(code).EnglishName.Split(' ', '(')[0];
                if (Enum.TryParse(name, out lang)) return lang;
            }
            catch (CultureNotFoundException) { }
            return SystemLanguage.Unknown;
        }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    // Prints to Console.Out ("[Log] ...", "[Warning] ...", "[Error] ...") and raises logged.
    public static class Debug
    {
        public static event Action<LogType, string> logged;

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            string tag = type == LogType.Log ? "Log" : type == LogType.Warning ? "Warning" : "Error";
            Console.Out.WriteLine("[" + tag + "] " + text);
            Action<LogType, string> handler = logged;
            if (handler != null) handler(type, text);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        /// <summary>
        /// The context object is ignored in this overload and the two like it below; Unity uses it
        /// to link the Console entry to that object in the editor.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
    }

    public enum CursorMode { Auto = 0, ForceSoftware = 1 }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        // The last SetCursor call's texture and hotspot.
        public static Texture2D current { get; private set; }
        public static Vector2 currentHotspot { get; private set; }

        /// <summary>
        /// Only the texture and hotspot are stored, and cursorMode is ignored; no cursor on screen
        /// changes, while Unity swaps the system or software cursor.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            current = texture;
            currentHotspot = hotspot;
        }
    }

    // Editor drawing: nothing to draw here.
    public static class Gizmos
    {
        public static Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class ScreenCapture
    {
        // Writes a blank (black) PNG of the screen's size times superSize. Relative paths go to the
        // current folder, or under persistentDataPath on mobile, as in Unity.
        public static void CaptureScreenshot(string filename, int superSize = 1)
        {
            if (superSize < 1) superSize = 1;
            string path = filename;
            if (!Path.IsPathRooted(path) && Application.isMobilePlatform) path = Path.Combine(Application.persistentDataPath, path);
            // The file is written at once, during this call; Unity takes the capture at the end of
            // the frame, so there the file appears only later.
            try { File.WriteAllBytes(path, BlankPng(Screen.width * superSize, Screen.height * superSize)); }
            catch (Exception e) { Debug.LogError("Failed to store screen shot (" + path + "): " + e.Message); }
        }

        static byte[] BlankPng(int w, int h)
        {
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            PutInt(header, 0, w); PutInt(header, 4, h);
            header[8] = 8; header[9] = 2; // 8-bit RGB
            Chunk(png, "IHDR", header);
            MemoryStream data = new MemoryStream();
            using (ZLibStream z = new ZLibStream(data, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + w * 3]; // filter byte 0, then black pixels
                for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
            }
            Chunk(png, "IDAT", data.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] buf = new byte[12 + data.Length];
            PutInt(buf, 0, data.Length);
            for (int i = 0; i < 4; i++) buf[4 + i] = (byte)type[i];
            Array.Copy(data, 0, buf, 8, data.Length);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= buf[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            PutInt(buf, 8 + data.Length, (int)~crc);
            s.Write(buf, 0, buf.Length);
        }

        static void PutInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }
    }

    // Java bridge: there is no Java VM here, so calls fail as they do off Android; the TapTap
    // licence plugin stands in for a licence server that holds no licence: ready at once, then
    // it refuses (2, "no licence").
    public class AndroidJavaClass : IDisposable
    {
        readonly string className;
        public AndroidJavaClass(string className) { this.className = className; }
        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (className == "com.dorvatra.taptapplugin.TapTapActivityProxy")
            {
                if (methodName == "IsLicenseCheckReady") return (T)(object)true;
                if (methodName == "GetLicenseCheckResult") return (T)(object)2;
            }
            throw new InvalidOperationException("AndroidJavaClass " + className + "." + methodName + ": no Java VM on this platform");
        }
        /// <summary>
        /// Releases nothing here; in Unity, Dispose frees the reference to the Java class.
        /// </summary>
        public void Dispose() { }
    }
}
