using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program as the example does (same start-up, same scenes, same user actions) and
/// keeps what it logs.
/// </summary>
public abstract class Game : IDisposable
{
    protected readonly List<string> Log = new List<string>();

    protected Game()
    {
        Application.logMessageReceived += OnLog;
    }

    // Socket threads log too, so the log is locked.
    void OnLog(string message, string stack, LogType type)
    {
        lock (Log) Log.Add(type == LogType.Log ? message : $"{type}: {message}");
    }

    public virtual void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        EngineHost.Reset();
    }

    protected static void Start(params string[] args) => Program.StartUp(args);

    /// <summary>Signs in past the auth panels and opens a lobby screen tab.</summary>
    protected static void OpenLobby(string tab = "TheatersTab")
    {
        Host.Click("LoginButton");
        Frames(3);
        Host.Click(tab);
        Frames(3);
    }

    /// <summary>Creates a theater as the user does and waits until the player is seated.</summary>
    protected static void EnterGame()
    {
        Start();
        OpenLobby();
        Host.Type("TheaterNameInput", "Movie night");
        Host.Type("StreamerInput", "streamer");
        Host.Click("CreateTheaterButton");
        Until(() => SceneManager.GetActiveScene().name == "GameScene");
        Seconds(1.5f);
    }

    protected static void Frames(int n) => EngineHost.RunFrames(n);
    protected static void Seconds(float s) => EngineHost.RunSeconds(s);
    protected static void Until(Func<bool> condition, float seconds = 10f) => Assert.True(EngineHost.RunUntil(condition, seconds), "timed out");

    protected static T Get<T>(string name) => Host.Find(name).GetComponent<T>();
    protected static string Show(string name) => Host.Show(name);

    protected bool Logged(string part) { lock (Log) return Log.Any(l => l.Contains(part)); }
    protected string[] Errors { get { lock (Log) return Log.Where(l => l.StartsWith("Error: ") || l.StartsWith("Exception: ")).ToArray(); } }
}
