// The host: plays the engine's part. It sets the screen and platform, registers a builder for
// every scene, loads the first scene and runs frames at 60 per second of game time while it reads
// typed commands from standard input.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    const float FrameTime = 1f / 60f;

    public static int Main(string[] args)
    {
        SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("[Scene] " + scene.name + " (" + mode + ")");
        Start(args.Length > 0 ? args[0] : LevelManager.levelSequence[0]);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            try
            {
                if (!Run(line)) break;
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Console.WriteLine("? " + line + " (" + e.Message + ")");
            }
        }
        Quit();
        return 0;
    }

    /// <summary>Sets up the screen and platform, registers the scenes and loads the first one.</summary>
    public static void Start(string firstScene)
    {
        Screen.SetSize(1920, 1080);
        Scenes.RegisterAll();
        SceneManager.LoadScene(firstScene);
        Frames(1);
    }

    /// <summary>Runs one typed command; false when the program should end.</summary>
    public static bool Run(string line)
    {
        string[] a = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        switch (a[0].ToLowerInvariant())
        {
            case "click":
                Click(F(a[1]), F(a[2]));
                break;
            case "drag":
                Drag(F(a[1]), F(a[2]), F(a[3]), F(a[4]));
                break;
            case "scroll":
                Input.SetScroll(new Vector2(0f, F(a[1])));
                Frames(1);
                break;
            case "key":
                Keys(a);
                break;
            case "joystick":
                Joystick(a[1], a.Length > 2 ? F(a[2]) : 1f);
                break;
            case "wait":
                Frames(Mathf.Max(1, Mathf.RoundToInt(F(a[1]) / FrameTime)));
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("? " + line);
                break;
        }
        return !Application.quitRequested;
    }

    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Frame(FrameTime);
    }

    /// <summary>A quick tap of the left mouse button at a screen pixel (origin bottom left).</summary>
    public static void Click(float x, float y)
    {
        Drag(x, y, x, y, 0);
    }

    /// <summary>Press at one pixel, move to the other over that many frames, release.</summary>
    public static void Drag(float x1, float y1, float x2, float y2, int steps = 10)
    {
        Input.SetMousePosition(new Vector3(x1, y1, 0f));
        Input.SetMouseButton(0, true);
        Frames(1);
        for (int i = 1; i <= steps; i++)
        {
            Input.SetMousePosition(new Vector3(Mathf.Lerp(x1, x2, i / (float)steps), Mathf.Lerp(y1, y2, i / (float)steps), 0f));
            Frames(1);
        }
        Input.SetMouseButton(0, false);
        Frames(1);
    }

    static void Keys(string[] a)
    {
        KeyCode[] keys = Array.ConvertAll(a[1..], name => Enum.Parse<KeyCode>(name, true));
        foreach (KeyCode key in keys) Input.SetKey(key, true);
        Frames(1);
        foreach (KeyCode key in keys) Input.SetKey(key, false);
        Frames(1);
    }

    static Rewired.Joystick joystick;

    /// <summary>A joystick button press, or an axis held for a few frames (names as the Rewired stand-in knows them).</summary>
    static void Joystick(string control, float value)
    {
        if (joystick == null || !Rewired.ReInput.controllers.Joysticks.Contains(joystick)) joystick = Rewired.ReInput.controllers.PlugJoystick("Joystick");
        if (Rewired.Joystick.AxisIndex(control) >= 0)
        {
            joystick.SetAxis(control, value);
            Frames(10);
            joystick.SetAxis(control, 0f);
            Frames(1);
        }
        else
        {
            joystick.SetButton(control, true);
            Frames(1);
            joystick.SetButton(control, false);
            Frames(1);
        }
    }

    /// <summary>The end of the program, whether typed or asked for by the game: as in Unity,
    /// OnApplicationQuit, then every object destroyed.</summary>
    public static void Quit()
    {
        Engine.SendMessageToAll("OnApplicationQuit");
        Frames(1);
        Engine.DestroyAll();
    }
}
