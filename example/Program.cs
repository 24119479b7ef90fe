// The start outside Unity: reads the settings, signs in a player, builds the scene, runs a protocol
// and steps 1/60 s frames, with a scripted player at the screen, until the session has ended.
//
//   dotnet run --project example -- [protocol.json] [--user NAME] [--data FOLDER]
//                                    [--threshold CONTRAST] [--seed N] [--max-frames N]
using System;
using System.Globalization;
using System.IO;
using BGC.IO.Logging;
using BGC.Settings;
using BGC.Study;
using BGC.Users;
using Study;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// One frame in seconds; each loop pass hands it to both the player and the engine.
    /// </summary>
    private const float FRAME_TIME = 1f / 60f;

    public static int Main(string[] args)
    {
        string protocolPath = "example/protocol.json";
        string user = "player";
        string dataFolder = "data";
        float threshold = 0.1f;
        // The frame cap: 60 × 60 × 60 × 2 = 432,000 frames, which at 60 frames per second is 7,200
        // s of play.
        int maxFrames = 60 * 60 * 60 * 2;

        // A flag takes the next argument as its value by advancing i, so that value is never read
        // as a path; any other argument becomes the protocol path, and the last one wins.
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--user": user = args[++i]; break;
                case "--data": dataFolder = args[++i]; break;
                // The invariant culture makes a threshold such as 0.25 parse the same under any
                // locale.
                case "--threshold": threshold = float.Parse(args[++i], CultureInfo.InvariantCulture); break;
                case "--seed": UnityEngine.Random.InitState(int.Parse(args[++i])); break;
                case "--max-frames": maxFrames = int.Parse(args[++i]); break;
                default: protocolPath = args[i]; break;
            }
        }

        // Settings and the signed-in player come first, because the scene and every logger's
        // constructor read settings and the user name.
        BaseSettingsMenu.Load(Path.Combine(AppContext.BaseDirectory, "settings.json"));
        PlayerData.DataFolder = dataFolder;
        PlayerData.LogIn(user);
        GameModeCoordinator.OnPlayerLoad();

        var scene = new Scene(BaseSettingsMenu.GetSettingBool("PhotoTrigger"));
        var player = new ScriptedPlayer(scene, threshold);

        CustomProtocolManager.InitializeProtocolManager();
        ProtocolManager.LoadProtocol(File.ReadAllText(protocolPath));
        // A session still in progress after loading is resumed; otherwise the next element starts.
        if (ProtocolManager.SessionInProgress)
        {
            ProtocolManager.ResumeSession();
        }
        else
        {
            ProtocolManager.ExecuteNextElement();
        }

        int frames = 0;
        while (ProtocolManager.SessionInProgress && frames < maxFrames)
        {
            player.Act(FRAME_TIME);
            EngineLoop.Step(FRAME_TIME);
            frames++;
        }
        // Act observes only at the start of a frame, so this call catches the screen the last step
        // left, such as the end-of-session scores.
        player.Observe();

        Console.WriteLine($"Log files: {Path.GetFullPath(Logger.LogFolder)}");
        if (ProtocolManager.SessionInProgress)
        {
            Debug.LogError($"The session did not end within {maxFrames} frames.");
            return 1;
        }

        // Whole seconds: 3,600 frames print as 60 s.
        Console.WriteLine($"Session ended after {frames / 60f:F0} s of play.");
        return 0;
    }
}
