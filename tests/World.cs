using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BGC.IO.Logging;
using BGC.Settings;
using BGC.Study;
using BGC.Users;
using LightJson;
using Study;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh player, settings and scene for each test, set up as the host sets them up.
/// </summary>
public static class World
{
    public const float Frame = 1f / 60f;

    public static Scene Start(bool studyMode = true, bool photoTrigger = false)
    {
        LogManager.ClearAllLogs();
        EngineLoop.Reset();

        string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        string settings = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "settings.json"))
            .Replace("\"StudyMode\": true", "\"StudyMode\": " + (studyMode ? "true" : "false"));
        File.WriteAllText(Path.Combine(folder, "settings.json"), settings);
        BaseSettingsMenu.Load(Path.Combine(folder, "settings.json"));

        PlayerData.DataFolder = folder;
        PlayerData.LogIn("tester");
        GameModeCoordinator.OnPlayerUnload();
        GameModeCoordinator.OnPlayerLoad();
        CustomProtocolManager.InitializeProtocolManager();
        return new Scene(photoTrigger);
    }

    /// <summary>
    /// Loads a protocol (single quotes stand for double quotes) and starts its session.
    /// </summary>
    public static void Run(string protocol)
    {
        ProtocolManager.LoadProtocol(protocol.Replace('\'', '"'));
        ProtocolManager.ExecuteNextElement();
    }

    /// <summary>
    /// Steps frames, with an optional action before each, until the condition holds.
    /// </summary>
    public static void StepUntil(Func<bool> condition, Action beforeFrame = null, float maxSeconds = 900f)
    {
        for (float time = 0f; !condition(); time += Frame)
        {
            Assert.True(time < maxSeconds, "condition not reached in time");
            beforeFrame?.Invoke();
            EngineLoop.Step(Frame);
        }
    }

    /// <summary>
    /// The log files with the given name, oldest first.
    /// </summary>
    public static string[] Files(string name)
    {
        if (!Directory.Exists(Logger.LogFolder))
            return new string[0];
        return Directory.GetFiles(Logger.LogFolder, $"*_{name}_*")
            .OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f).Split('_').Last())).ToArray();
    }

    /// <summary>
    /// The data lines of every file with the given name, split at the delimiter.
    /// </summary>
    public static List<string[]> Lines(string name)
    {
        return Files(name).SelectMany(f => File.ReadAllLines(f).Skip(1)).Select(l => l.Split('|')).ToList();
    }

    public static JsonObject Header(string name)
    {
        return JsonValue.Parse(File.ReadLines(Files(name).Last()).First()).AsJsonObject;
    }
}

public static class LogAssert
{
    /// <summary>
    /// A log line against its expected text, where * stands for any value (a time).
    /// </summary>
    public static void Line(string expected, string[] actual)
    {
        string[] fields = expected.Split('|');
        Assert.Equal(fields.Length, actual.Length);
        for (int i = 0; i < fields.Length; i++)
        {
            if (fields[i] != "*")
                Assert.Equal(fields[i], actual[i]);
        }
    }
}
