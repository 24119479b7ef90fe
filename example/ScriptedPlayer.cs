// Stands for the person at the screen: continues messages and score screens, taps targets whose
// contrast has reached the player's threshold after a reaction time, and finishes the games whose
// windows this project does not hold the way a finished game does.
using System;
using System.Collections.Generic;
using System.Linq;
using BGC.Study;
using BGC.UI.Dialogs;
using GaborFunctions;
using UnityEngine;

public class ScriptedPlayer
{
    private const float REACTION_TIME = 0.3f;

    /// <summary>
    /// The medals reported for a game played in a window this project does not hold: miss, bronze,
    /// silver, gold.
    /// </summary>
    private static readonly int[] gameScores = { 0, 1, 1, 3 };

    private readonly Scene scene;
    private readonly float threshold;
    private readonly Dictionary<VisualStimulus, float> seenAt = new Dictionary<VisualStimulus, float>();
    private readonly HashSet<VisualStimulus> tapped = new HashSet<VisualStimulus>();
    private MenuManager.WindowState shownState = MenuManager.WindowState.MAX;
    private float gameTime;

    public ScriptedPlayer(Scene scene, float threshold)
    {
        this.scene = scene;
        this.threshold = threshold;
    }

    /// <summary>
    /// What the player does in one frame of frameTime seconds.
    /// </summary>
    public void Act(float frameTime)
    {
        Observe();

        if (ModalDialog.IsOpen)
        {
            ModalDialog.Answer(ModalDialog.Response.Yes);
        }

        switch (scene.Menu.CurrentState)
        {
            case MenuManager.WindowState.Message:
                ProtocolManager.ExecuteNextElement();
                break;
            case MenuManager.WindowState.AltContrastTask:
                TapTargets();
                break;
            case MenuManager.WindowState.ContrastTutorial:
            case MenuManager.WindowState.ContrastTask:
            case MenuManager.WindowState.SFLimitTask:
            case MenuManager.WindowState.DynamicThresholdTask:
                Play(frameTime, ContrastGameCoordinator.TaskDuration, ContrastGameCoordinator.ReportScores);
                break;
            case MenuManager.WindowState.ContourTutorial:
            case MenuManager.WindowState.SimpleContourTask:
                Play(frameTime, ContourGameCoordinator.TaskDuration, ContourGameCoordinator.ReportScores);
                break;
            case MenuManager.WindowState.MidModeScoreScreen:
            case MenuManager.WindowState.EndModeScoreScreen:
                GameModeCoordinator.AdvanceLevel();
                break;
        }
    }

    /// <summary>
    /// Prints the text of a score screen when one is shown.
    /// </summary>
    public void Observe()
    {
        MenuManager.WindowState state = scene.Menu.CurrentState;
        if (state == shownState)
        {
            return;
        }

        shownState = state;
        gameTime = 0f;
        switch (state)
        {
            case MenuManager.WindowState.MidModeScoreScreen:
                Console.WriteLine($"{scene.MidBody.text}\n{scene.MidScores.text}");
                break;
            case MenuManager.WindowState.EndModeScoreScreen:
                Console.WriteLine($"{scene.EndTitle.text}\n{scene.EndMedal.text}\n{scene.EndScores.text}");
                break;
            case MenuManager.WindowState.EndSessionScoreScreen:
                Console.Write(scene.SessionScores.text);
                break;
        }
    }

    /// <summary>
    /// Plays a game for its duration, then reports its medals and advances, as a finished game does.
    /// </summary>
    private void Play(float frameTime, float duration, Action<int[]> reportScores)
    {
        gameTime += frameTime;
        if (gameTime < duration)
        {
            return;
        }

        gameTime = 0f;
        reportScores(gameScores);
        GameModeCoordinator.AdvanceLevel();
    }

    /// <summary>
    /// Taps each target once, a reaction time after its contrast first reaches the threshold. The
    /// example gabor at the top is only looked at.
    /// </summary>
    private void TapTargets()
    {
        VisualStimulus[] stimuli = UnityEngine.Object.FindObjectsOfType<VisualStimulus>();
        foreach (VisualStimulus stimulus in stimuli)
        {
            if (stimulus.ObjectType != ObjectType.Target || stimulus.transform.parent == scene.ExampleGaborContainer.transform)
            {
                continue;
            }

            if (!seenAt.ContainsKey(stimulus) && stimulus.Contrast >= threshold)
            {
                seenAt[stimulus] = Time.time;
            }

            if (seenAt.TryGetValue(stimulus, out float seen) && Time.time >= seen + REACTION_TIME && tapped.Add(stimulus))
            {
                EngineLoop.Click(stimulus.gameObject);
            }
        }

        foreach (VisualStimulus gone in seenAt.Keys.Except(stimuli).ToList())
        {
            seenAt.Remove(gone);
            tapped.Remove(gone);
        }
    }
}
