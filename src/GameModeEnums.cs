/*
 * Enumerates game modes, mode events, game states and game types; session elements pass GameState
 * values to GameModeCoordinator.HandleTransition.
 */
using BGC.Study;
using UnityEngine;
using UnityEngine.Events;

public enum GameMode
{
    ContrastTraining,
    ContourTraining,
    MAX
}

public enum GameModeEvent
{
    Start,
    Abort,
    End,
    ClearTimers
}

public enum GameState
{
    Task,
    Complete_Improper,
    Message,
    End,
    MAX
}

public enum GameType
{
    Contrast,
    Contour,
    Score,
    MAX
}
