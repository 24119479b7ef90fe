using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static ContourGameCoordinator;
using State = MenuManager.WindowState;

public class ContourTrainingTests
{
    private static string Launch(ContourMode mode, ContourClass contour, ContourRegeneration regen, ContourAdaptiveParameter parameter)
    {
        return $"{(int)mode} {(int)contour} {(int)regen} {(int)parameter}";
    }

    private static List<string> SummaryLaunches()
    {
        return World.Lines("Summary").Where(l => l[0] == "Contour").Select(l => string.Join(" ", l.Skip(3).Take(4))).ToList();
    }

    [Fact]
    public void StagesRunOncePerParameterThenPostTestsAndTheScoreScreen()
    {
        Scene scene = World.Start();
        World.Run("[{'Type':'Contour','Timer':400,'Tutorial':true,'PreTest':[{'Contour':'Circle_General'}]," +
            "'Initial':[{'Contour':'Blob_1','Parameters':['SpatialJitter']}],'Repeated':[{'Contour':'Line_H','Regeneration':'Contour'}]," +
            "'PostTest':[{'Contour':'Letter_P'}],'Parameters':['OrientationJitter','SpatialJitter']}]");

        var states = new List<State> { scene.Menu.CurrentState };
        for (int game = 1; game < 9; game++)
        {
            if (game == 6)
                EngineLoop.Step(200f);
            ContourGameCoordinator.ReportScores(new[] { 0, 0, 10, 10 });
            GameModeCoordinator.AdvanceLevel();
            states.Add(scene.Menu.CurrentState);
        }

        Assert.Equal(new[] { State.ContourTutorial }.Concat(Enumerable.Repeat(State.SimpleContourTask, 7)).Append(State.EndModeScoreScreen), states);
        Assert.Equal(new List<string>
        {
            Launch(ContourMode.Tutorial, ContourClass.Circle_General, ContourRegeneration.None, ContourAdaptiveParameter.None),
            Launch(ContourMode.ContourPreTest, ContourClass.Circle_General, ContourRegeneration.None, ContourAdaptiveParameter.OrientationJitter),
            Launch(ContourMode.ContourPreTest, ContourClass.Circle_General, ContourRegeneration.None, ContourAdaptiveParameter.SpatialJitter),
            Launch(ContourMode.ContourTask, ContourClass.Blob_1, ContourRegeneration.None, ContourAdaptiveParameter.SpatialJitter),
            Launch(ContourMode.ContourTask, ContourClass.Line_H, ContourRegeneration.Contour, ContourAdaptiveParameter.OrientationJitter),
            Launch(ContourMode.ContourTask, ContourClass.Line_H, ContourRegeneration.Contour, ContourAdaptiveParameter.SpatialJitter),
            Launch(ContourMode.ContourPostTest, ContourClass.Letter_P, ContourRegeneration.None, ContourAdaptiveParameter.OrientationJitter),
            Launch(ContourMode.ContourPostTest, ContourClass.Letter_P, ContourRegeneration.None, ContourAdaptiveParameter.SpatialJitter)
        }, SummaryLaunches());
        Assert.Equal("You have completed a session of the Contour task", scene.EndTitle.text);
        Assert.Equal(("Gold", "Gold: 80  Silver: 80  Bronze: 0  Miss: 0"), (scene.EndMedal.text, scene.EndScores.text));

        GameModeCoordinator.AdvanceLevel();
        Assert.False(BGC.Study.ProtocolManager.SessionInProgress);
    }

    [Fact]
    public void TheTestEntryLaunchesOneSetWithOneParameter()
    {
        World.Start();
        World.Run("[]");
        GameModeCoordinator.TEST_ForceGameMode(GameMode.ContourTraining);

        ContourGameCoordinator.TEST_ContourTraining(ContourClass.Letter_B, ContourAdaptiveParameter.SpatialJitter, 45f, true);

        Assert.Equal((ContourClass.Letter_B, ContourAdaptiveParameter.SpatialJitter, true, 45f),
            (TaskContourClass, TaskContourParameter, TaskContourDistractor, TaskDuration));
        Assert.Equal(Launch(ContourMode.ContourTask, ContourClass.Letter_B, ContourRegeneration.None, ContourAdaptiveParameter.SpatialJitter),
            SummaryLaunches().Single());

        ContourGameCoordinator.ReportScores(new[] { 0, 0, 1, 1 });
        GameModeCoordinator.AdvanceLevel();
    }
}
