using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from "enter play mode" with the example's scenes and assets registered, and
/// drives the frame loop as the example does.
/// </summary>
public abstract class World
{
    public const float FrameTime = 1f / 30;
    protected readonly List<string> log = new List<string>();

    protected World()
    {
        Host.EnterPlayMode();
        Game.Setup();
        Application.logMessageReceived += (message, trace, type) => log.Add(message);
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Host.Frame(FrameTime);
        }
    }

    protected static void Seconds(float seconds) => Frames((int)Math.Round(seconds / FrameTime));

    /// <summary>Runs frames until the condition holds, giving downloads real time to land.</summary>
    protected static void Until(Func<bool> condition, float timeoutSeconds = 10)
    {
        var end = DateTime.UtcNow.AddSeconds(timeoutSeconds);
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < end, "condition not reached in time");
            Host.Frame(FrameTime);
            Thread.Sleep(2);
        }
    }

    /// <summary>Loads a room as the game does on a change and lets it settle.</summary>
    protected static void Enter(string room, float settleSeconds = 2)
    {
        SceneManager.LoadScene(room);
        Until(() => SceneManager.GetSceneByName("UI").isLoaded && SceneManager.GetSceneByName("Persistent").isLoaded);
        Seconds(settleSeconds);
    }

    protected static T Find<T>(string name) where T : Component =>
        UnityEngine.Object.FindObjectsOfType<T>().First(c => c.gameObject.name == name);

    protected static object Get(object target, string field)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var f = type.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                return f.GetValue(target);
            }
        }
        throw new ArgumentException(field);
    }
}
