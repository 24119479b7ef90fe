/*
 * Drives GameModeCoordinator with start, end, abort and clear events while stepping the simulated
 * EngineLoop, to check how GameTimer gathers play time. It also checks the contrast-training time
 * limit with study mode on and off.
 */
using Study;
using UnityEngine;
using Xunit;

public class GameTimerTests
{
    [Fact]
    public void StartAndEndAddPlayTimeAbortDropsItAndClearZeroesIt()
    {
        World.Start();

        GameModeCoordinator.NotifyEvent(GameModeEvent.Start);
        EngineLoop.Step(5f);
        GameModeCoordinator.NotifyEvent(GameModeEvent.End);
        Assert.Equal(5f, GameModeCoordinator.GameTimer, 3);

        GameModeCoordinator.NotifyEvent(GameModeEvent.Start);
        EngineLoop.Step(3f);
        GameModeCoordinator.NotifyEvent(GameModeEvent.Abort);
        // The 3 seconds of the aborted run are not added, so the total stays at the 5 from the
        // first run.
        Assert.Equal(5f, GameModeCoordinator.GameTimer, 3);

        GameModeCoordinator.NotifyEvent(GameModeEvent.ClearTimers);
        Assert.Equal(0f, GameModeCoordinator.GameTimer);
    }

    [Theory]
    [InlineData(true, 10f, false)]
    [InlineData(false, 10f, true)]
    public void TimeIsLeftUntilTheLimitOnlyInStudyMode(bool studyMode, float played, bool timeLeft)
    {
        World.Start(studyMode);
        GameModeCoordinator.PrepareContrastTraining(new ContrastSessionElement(10f));

        // Play time is set exactly to the 10-second limit. In study mode no time is left; outside
        // it the limit does not end the mode.
        GameModeCoordinator.GameTimer = played;

        Assert.Equal(timeLeft, GameModeCoordinator.GameModeHasTimeLeft(GameMode.ContrastTraining));
    }
}
