/*
 * Runs short protocols through World.Run. It checks the menu state, the session score text, and
 * the session, element and run counters kept by ProtocolManager and GameModeCoordinator.
 */
using BGC.Study;
using Xunit;
using State = MenuManager.WindowState;

public class SessionTests
{
    private const string Message = "{'Type':'Message','Message':'Hi','ButtonText':'Go','EnforceTimer':false,'TimeLimit':1}";

    [Fact]
    public void MessageThenEndShowsSessionScoresAndEndsTheSession()
    {
        Scene scene = World.Start();
        int session = ProtocolManager.SessionNumber;

        World.Run("[" + Message + ",{'Type':'End','Instructions':'Bye'}]");
        Assert.Equal(State.Message, scene.Menu.CurrentState);

        // These reports feed the score text checked below. Reporting the same arrays again before
        // the next End changes the levels and scores shown, so the text depends on more than the
        // latest report.
        ContrastGameCoordinator.ReportScores(new[] { 0, 0, 1, 4 });
        ContourGameCoordinator.ReportScores(new[] { 0, 5, 5, 5 });
        // Moving past the Message reaches End. End shows the score screen, raises SessionNumber by
        // one, sets ElementNumber to 0 and ends the session.
        ProtocolManager.ExecuteNextElement();

        Assert.Equal(State.EndSessionScoreScreen, scene.Menu.CurrentState);
        Assert.Equal("Contrast: Gold  Level 1  Score 0\nContour: Bronze  Level 1  Score 0\n", scene.SessionScores.text);
        Assert.Equal(session + 1, ProtocolManager.SessionNumber);
        Assert.Equal(0, ProtocolManager.ElementNumber);
        Assert.False(ProtocolManager.SessionInProgress);

        ContrastGameCoordinator.ReportScores(new[] { 0, 0, 1, 4 });
        ContourGameCoordinator.ReportScores(new[] { 0, 5, 5, 5 });
        World.Run("[{'Type':'End','Instructions':'Bye'}]");
        Assert.Equal("Contrast: Gold  Level 4  Score 3\nContour: Bronze  Level 2  Score 1\n", scene.SessionScores.text);

        // With ShowScore false, End shows a message instead of the score screen.
        World.Run("[{'Type':'End','Instructions':'Bye','ShowScore':false}]");
        Assert.Equal(State.Message, scene.Menu.CurrentState);
    }

    [Fact]
    public void ResumingRaisesTheRunNumberANewElementResetsItAndInterruptingShowsTitle()
    {
        Scene scene = World.Start();
        World.Run("[" + Message + "," + Message + "]");

        // Each ResumeSession raises RunNumber by one, so two calls give 2. Starting the next
        // element sets it back to 0, and interrupting keeps it at 0 and returns to the title.
        ProtocolManager.ResumeSession();
        ProtocolManager.ResumeSession();
        Assert.Equal(2, GameModeCoordinator.RunNumber);
        ProtocolManager.ExecuteNextElement();
        Assert.Equal(0, GameModeCoordinator.RunNumber);

        ProtocolManager.InterruptSession();
        Assert.Equal(State.Title, scene.Menu.CurrentState);
        Assert.Equal(0, GameModeCoordinator.RunNumber);
    }
}
