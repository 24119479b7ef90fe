using System.Collections.Generic;
using Xunit;
using State = MenuManager.WindowState;

public class ContrastTrainingTests
{
    private static readonly string Message = ",{'Type':'Message','Message':'Next','ButtonText':'Go','EnforceTimer':false,'TimeLimit':1}";

    /// <summary>
    /// The window and spatial frequency of each game, advancing as finished games do.
    /// </summary>
    private static List<(State, float)> Play(Scene scene, int games)
    {
        var shown = new List<(State, float)> { (scene.Menu.CurrentState, ContrastGameCoordinator.CyclesPerDegree) };
        for (int i = 1; i < games; i++)
        {
            GameModeCoordinator.AdvanceLevel();
            shown.Add((scene.Menu.CurrentState, ContrastGameCoordinator.CyclesPerDegree));
        }
        return shown;
    }

    [Fact]
    public void EachSetShowsItsWindowWithItsFrequenciesThenTheScoreScreen()
    {
        Scene scene = World.Start();
        World.Run("[{'Type':'Contrast','Timer':1000,'Initial':[{'Task':'Tutorial'},{'Task':'SFTest'},{'Task':'OrientationMatch'}," +
            "{'Task':'DynamicThresholdTest'},{'Task':'Static','CyclesPerDegreeList':[1,2,3]}]}" + Message + "]");

        var shown = Play(scene, 8);

        Assert.Equal((6, true), (ContrastGameCoordinator.TargetCount, ContrastGameCoordinator.ShowScoreScreen));
        Assert.Equal(new List<(State, float)>
        {
            (State.ContrastTutorial, 2f), (State.SFLimitTask, 4f), (State.AltContrastTask, 4f), (State.DynamicThresholdTask, 0.5f),
            (State.ContrastTask, 1f), (State.ContrastTask, 2f), (State.ContrastTask, 3f), (State.EndModeScoreScreen, 3f)
        }, shown);
        GameModeCoordinator.AdvanceLevel();
        Assert.Equal(State.Message, scene.Menu.CurrentState);
    }

    [Fact]
    public void TimeRunningOutShowsMidScoresThenFinalSetsThenTheModeScores()
    {
        Scene scene = World.Start();
        World.Run("[{'Type':'Contrast','Timer':60,'Repeated':[{'Task':'Static','CyclesPerDegreeList':[1]}]," +
            "'Final':[{'Task':'Dynamic','CyclesPerDegreeList':[2]}]}" + Message + "]");

        UnityEngine.EngineLoop.Step(61f);
        ContrastGameCoordinator.ReportScores(new[] { 0, 1, 1, 3 });
        GameModeCoordinator.AdvanceLevel();
        Assert.Equal(State.MidModeScoreScreen, scene.Menu.CurrentState);
        Assert.Equal("Contrast\nStatic", scene.MidBody.text);
        Assert.Equal("Gold: 3  Silver: 1  Bronze: 1  Miss: 0", scene.MidScores.text);

        GameModeCoordinator.AdvanceLevel();
        Assert.Equal((State.ContrastTask, 2f, ContrastGameType.Dynamic),
            (scene.Menu.CurrentState, ContrastGameCoordinator.CyclesPerDegree, ContrastGameCoordinator.CurrentContrastGameType));

        ContrastGameCoordinator.ReportScores(new[] { 2, 1, 1, 1 });
        GameModeCoordinator.AdvanceLevel();
        Assert.Equal(State.EndModeScoreScreen, scene.Menu.CurrentState);
        Assert.Equal("You have completed a session of the Contrast task", scene.EndTitle.text);
        Assert.Equal("Gold: 4  Silver: 2  Bronze: 2  Miss: 2", scene.EndScores.text);
        Assert.Equal("Bronze", scene.EndMedal.text);

        GameModeCoordinator.AdvanceLevel();
        Assert.Equal(State.Message, scene.Menu.CurrentState);
    }

    [Fact]
    public void TheFrequencyLimitOnlyRisesAndShiftsTheUpperFrequencies()
    {
        Scene scene = World.Start();
        ContrastGameCoordinator.SubmitFrequencyLimitTest(7);
        ContrastGameCoordinator.SubmitFrequencyLimitTest(3);
        World.Run("[{'Type':'Contrast','Timer':1000,'Initial':[{'Task':'Static'}]}]");

        var shown = Play(scene, 6);

        Assert.Equal(new List<(State, float)>
        {
            (State.ContrastTask, 0.5f), (State.ContrastTask, 1f), (State.ContrastTask, 8f), (State.ContrastTask, 16f),
            (State.ContrastTask, 32f), (State.EndModeScoreScreen, 32f)
        }, shown);
    }

    [Fact]
    public void TheTestEntryPreparesOneSetWithItsDistractors()
    {
        World.Start();

        ContrastGameCoordinator.TEST_PrepareContrastSession(ContrastGameCoordinator.ContrastTaskMode.Dynamic, DistractorType.BroadGabor, 8f);

        Assert.Equal(DistractorType.BroadGabor, ContrastGameCoordinator.ActiveDistractorType);
        Assert.Equal((8, 3, 3, 1), (ContrastGameCoordinator.TargetCount, ContrastGameCoordinator.StaticDistractorCount,
            ContrastGameCoordinator.DynamicDistractorCount, ContrastGameCoordinator.DynamicPostDistractorCount));
        Assert.False(ContrastGameCoordinator.ShowModeIntro);
    }
}
