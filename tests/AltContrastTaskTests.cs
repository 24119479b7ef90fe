using System;
using System.Globalization;
using System.Linq;
using BGC.UI.Dialogs;
using GaborFunctions;
using UnityEngine;
using Xunit;
using State = MenuManager.WindowState;

public class AltContrastTaskTests
{
    private const string Protocol = "[{'Type':'Contrast','Timer':3000,'Initial':[{'Task':'OrientationMatch','CyclesPerDegreeList':[4]}]}]";

    private static float Number(string field) => float.Parse(field, CultureInfo.InvariantCulture);

    [Fact]
    public void ThePlayerGoesThroughBothTutorialsAndAFrequencyToTheScoreScreen()
    {
        Scene scene = World.Start();
        World.Run(Protocol);
        Assert.Equal(State.AltContrastTask, scene.Menu.CurrentState);
        EngineLoop.Click(scene.QuitButton.gameObject);
        Assert.False(ModalDialog.IsOpen);

        var player = new ScriptedPlayer(scene, 0.1f);
        World.StepUntil(() => scene.Menu.CurrentState != State.AltContrastTask, () => player.Act(World.Frame));

        Assert.Equal(State.EndModeScoreScreen, scene.Menu.CurrentState);
        var trials = World.Lines("OrientationMatch");
        Assert.Equal(World.Lines("StimSpawn").Count(l => l[4] == "0"), trials.Count);
        foreach (var phase in trials.GroupBy(t => t[1]))
        {
            Assert.True(phase.Min(t => Number(t[10])) < Number(phase.First()[10]), $"phase {phase.Key} keeps its contrast");
        }
        Assert.Equal(new[] { "3", "4", "5" }, trials.Select(t => t[1]).Distinct());

        var changes = World.Lines("ContrastChange");
        var appears = changes.Select((l, i) => (ramp: l, next: changes.Skip(i + 1).FirstOrDefault(n => n[1] == l[1])))
            .Where(p => p.ramp[0] == "3" && p.ramp[3] == "0" && p.next?[0] == "0").ToList();
        Assert.NotEmpty(appears);
        Assert.All(appears, p => Assert.InRange(double.Parse(p.next[^1], CultureInfo.InvariantCulture)
            - double.Parse(p.ramp[^1], CultureInfo.InvariantCulture) - Number(p.ramp[5]), -0.001, World.Frame));

        var summary = World.Lines("Summary");
        Assert.Equal(new[] { "contrast_OrientationMatch_start", "contrast_OrientationMatch_end" }, summary.Select(l => l[0]));
        Assert.InRange(Number(summary[1][5]), 0.09f, 0.12f);
    }

    [Fact]
    public void TappingADistractorIsAMissLoggedWhereItWas()
    {
        Scene scene = World.Start();
        World.Run(Protocol);
        var player = new ScriptedPlayer(scene, 0.1f);
        World.StepUntil(() => ContrastLogger.SpawnLog.FilePath != null, () => player.Act(World.Frame));

        VisualStimulus distractor = UnityEngine.Object.FindObjectsOfType<VisualStimulus>().First(s => s.ObjectType == ObjectType.Distractor);
        int position = Array.IndexOf(scene.GaborContainers, distractor.transform.parent);
        EngineLoop.Click(distractor.gameObject);
        World.StepUntil(() => World.Lines("OrientationMatch").Count == 1);

        string[] trial = World.Lines("OrientationMatch").Single();
        Assert.Equal((position.ToString(), "False"), (trial[7], trial[8]));
        Assert.NotEqual(trial[6], trial[7]);
        Vector3 at = scene.GaborContainers[position].position;
        LogAssert.Line($"{distractor.Id}|1|{at.x}|{at.y}|*|True|*", World.Lines("ContrastClick").Last());
    }

    [Fact]
    public void QuitAsksFirstAndYesLeavesTheTaskWithAnEndLine()
    {
        Scene scene = World.Start(studyMode: false);
        World.Run(Protocol);

        EngineLoop.Click(scene.QuitButton.gameObject);
        ModalDialog.Answer(ModalDialog.Response.Cancel);
        Assert.Equal(State.AltContrastTask, scene.Menu.CurrentState);
        Assert.Empty(World.Lines("Summary"));

        EngineLoop.Click(scene.QuitButton.gameObject);
        ModalDialog.Answer(ModalDialog.Response.Yes);

        Assert.Equal(State.Title, scene.Menu.CurrentState);
        LogAssert.Line("contrast_OrientationMatch_end|0|0|0|16|-1|-1|*", World.Lines("Summary").Single());
        Assert.Equal(1, GameModeCoordinator.RunNumber);
    }

    [Fact]
    public void ATriggerFlashesWhiteOnceAndLogsOneLine()
    {
        Scene scene = World.Start(photoTrigger: true);
        World.Run(Protocol);
        Assert.Equal(Color.black, scene.TriggerImage.color);

        EngineLoop.Click(UnityEngine.Object.FindObjectsOfType<VisualStimulus>().Single().gameObject);
        scene.PhotoTriggerer.Trigger("Contrast", "Again");
        Assert.Equal(Color.white, scene.TriggerImage.color);
        EngineLoop.Step(World.Frame);

        Assert.Equal(Color.black, scene.TriggerImage.color);
        LogAssert.Line("0|0|0|Contrast|ContrastTest|*", World.Lines("TriggerLog").Single());
    }
}
