using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets a fresh engine, its own persistent data folder and the log.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataPath;
    protected readonly List<string> log = new List<string>();

    protected GameTest()
    {
        dataPath = Directory.CreateTempSubdirectory("game-test").FullName;
        Application.persistentDataPath = dataPath;
        Restart();
        Debug.logged += OnLog;
    }

    void OnLog(LogType type, string message) { log.Add(type + ": " + message); }

    /// <summary>Forgets everything in memory, as a new start of the program would.</summary>
    protected static void Restart()
    {
        Engine.Reset();
        Input.Reset();
        Rewired.ReInput.Reset();
        typeof(SaveGame).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(ApplicationManager).GetField("wasInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        ApplicationManager.currentInputType = InputType.MouseAndKeyboard;
        typeof(SceneManager).GetField("sceneLoaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        I2.Loc.LocalizationManager.Initialize();
    }

    public void Dispose()
    {
        Debug.logged -= OnLog;
        Engine.Reset();
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }

    protected static void Boot(string scene = "JungleTutorial")
    {
        Program.Start(scene);
        Program.Frames(3);
    }

    protected static string ActiveScene { get { return SceneManager.GetActiveScene().name; } }

    protected string Errors { get { return string.Join("\n", log.FindAll(l => l.StartsWith("Error") || l.StartsWith("Exception"))); } }

    protected string ReadData(string file) { return File.ReadAllText(Path.Combine(dataPath, file)); }

    /// <summary>The screen pixel of a world point, through the main camera.</summary>
    protected static Vector3 Screen(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

    protected static void ClickWorld(Vector3 world)
    {
        Vector3 p = Screen(world);
        Program.Click(p.x, p.y);
    }
}
