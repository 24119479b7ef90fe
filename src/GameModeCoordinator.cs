/*
 * Drives the run of training games inside a study session through one scene singleton. A Prepare
 * call sets the active mode and its time limit. A Task transition launches a game window, and
 * AdvanceLevel closes timing for the finished game, advances the mode's sub-level and decides
 * whether to launch another game or pass control back to the study protocol. Play time is measured
 * between Start and End events and added to a timer stored in per-player data. In study mode that
 * timer, checked against the limit, decides when a mode stops; outside study mode the limit is
 * ignored.
 */
using BGC.Utility;
using BGC.Users;
using BGC.Settings;
using UnityEngine;

public class GameModeCoordinator : Singleton<GameModeCoordinator>
{
    //-------------------
    #region Engine References

    //----SCENE----
    [Header("Engine References")]
    [SerializeField] private MenuManager menuManager = null;
    /// <summary>
    /// Score screens are filled through the singleton instance by the static Prepare*ScoreScreen
    /// methods and by _PrepScoreScreen.
    /// </summary>
    [SerializeField] private MidModeScoreUI midModeScoreUI = null;
    [SerializeField] private EndModeScoreUI endModeScoreUI = null;
    [SerializeField] private EndSessionScoreUI endSessionScoreUI = null;
    #endregion

    //-------------------
    #region Fields

    private const float GAME_NOT_IN_PLAY = -1f;
    /// <summary>
    /// Player-data keys; values stored under them belong to the loaded player and persist when
    /// PlayerData.Save runs.
    /// </summary>
    private const string modeTimerKey = "ModeTimer";
    private const string runNumberKey = "RunNumber";

    /// <summary>
    /// Holds Time.time at the last Start event, or the -1 sentinel when no game is being timed.
    /// Start, End, Abort and player unload compare against or reset this sentinel.
    /// </summary>
    private static float startTime = GAME_NOT_IN_PLAY;
    /// <summary>
    /// Stays MAX until a Prepare call runs; _LaunchGameMode treats MAX as having nothing to play.
    /// </summary>
    private static GameMode gameMode = GameMode.MAX;
    /// <summary>
    /// NaN until a Prepare call sets it. Every comparison with NaN is false, so in study mode
    /// GameTimer &lt; timeLimit fails and GameTimer &gt;= timeLimit also fails until a real limit
    /// is set.
    /// </summary>
    private static float timeLimit = float.NaN;
    #endregion

    //-------------------
    #region Properties

    /// <summary>
    /// Timer used by study mode.
    /// </summary>
    public static float GameTimer
    {
        // Accumulated play time in seconds, read and written straight through player data; setting
        // it does not save by itself.
        get { return PlayerData.GetFloat(modeTimerKey); }
        set { PlayerData.SetFloat(modeTimerKey, value); }
    }

    /// <summary>
    /// The current run number.
    /// </summary>
    public static int RunNumber
    {
        get { return PlayerData.GetInt(runNumberKey); }
        set { PlayerData.SetInt(runNumberKey, value); }
    }

    public static bool AutoAdvance
    {
        get { return BaseSettingsMenu.GetSettingBool("AutoAdvance"); }
    }

    public static bool StudyMode
    {
        get { return BaseSettingsMenu.GetSettingBool("StudyMode"); }
    }
    #endregion

    //-------------------
    #region Public Methods - Static

    /// <summary>
    /// Notify the GameModeCoordinator that an event occurred in the respective game mode, to initiate start or end actions.
    /// </summary>
    public static void NotifyEvent(GameModeEvent gameModeEvent)
    {
        // Start is accepted only when no game is being timed, and End only when one is. For
        // example, Start at Time.time 10.0 and End at 70.5 add 60.5 to GameTimer, then save and
        // return to the sentinel.
        switch (gameModeEvent)
        {
            case GameModeEvent.Start:
                if (startTime == GAME_NOT_IN_PLAY)
                {
                    startTime = Time.time;
                }
                else
                {
                    Debug.LogError("Cannot Initiate Timer - Game already in play.");
                }
                break;

            case GameModeEvent.Abort:
                // Abort drops the running start time without adding anything to GameTimer.
                startTime = GAME_NOT_IN_PLAY;
                break;

            case GameModeEvent.End:
                if (startTime != GAME_NOT_IN_PLAY)
                {
                    GameTimer += Time.time - startTime;
                    SaveTimers();
                    startTime = GAME_NOT_IN_PLAY;
                }
                else
                {
                    Debug.LogError("Timer not initiated - can't end mode.");
                }
                break;

            case GameModeEvent.ClearTimers:
                // Zeroes the stored timer and saves, but leaves startTime and timeLimit as they
                // are.
                GameTimer = 0;
                SaveTimers();
                break;

            default:
                Debug.LogError(string.Format("Error: unrecognized GameModeEvent {0}", gameModeEvent));
                break;
        }
    }

    /// <summary>
    /// Check if the specified game mode can continue (including override behavior such as study mode).
    /// </summary>
    public static bool GameModeHasTimeLeft(GameMode gameMode)
    {
        // Outside study mode this is always true. Inside it, the result is true only while the
        // accumulated timer is below the limit from the last Prepare call.
        if (StudyMode == false)
            return true;

        return GameTimer < timeLimit;
    }

    /// <summary>
    /// Clear the timer.
    /// </summary>
    public static void ClearPlayerTimer()
    {
        // Resets the limit to its unset NaN state and zeroes and saves the timer in one step.
        timeLimit = float.NaN;
        GameTimer = 0f;
        PlayerData.Save();
    }

    /// <summary>
    /// Save the player timer.
    /// </summary>
    private static void SaveTimers()
    {
        PlayerData.Save();
    }

    /// <summary>
    /// Execute when a player is loaded.
    /// </summary>
    public static void OnPlayerLoad()
    {
        ContrastGameCoordinator.OnPlayerLoad();
        ContourGameCoordinator.OnPlayerLoad();
    }

    /// <summary>
    /// Execute when a player is to be unloaded.
    /// </summary>
    public static void OnPlayerUnload()
    {
        // Saves the timer before the mode coordinators unload. A game still being timed is then
        // abandoned without adding its elapsed time.
        SaveTimers();
        ContrastGameCoordinator.OnPlayerUnload();
        ContourGameCoordinator.OnPlayerUnload();

        if (startTime != GAME_NOT_IN_PLAY)
        {
            Debug.LogWarning("Warning: Player was changed during a game, or the previous game did not end properly.");
            startTime = GAME_NOT_IN_PLAY;
        }
    }

    /// <summary>
    /// Set the mode and early termination condition if applicable before starting Contrast Training.
    /// </summary>
    public static void PrepareContrastTraining(Study.ContrastSessionElement session)
    {
        gameMode = GameMode.ContrastTraining;
        // The contrast coordinator works out the limit from the session element, and that value
        // becomes the limit used by the continue checks.
        timeLimit = ContrastGameCoordinator.PrepareContrastTraining(session);
    }

    /// <summary>
    /// Set the mode and early termination condition if applicable before starting Contour Training.
    /// </summary>
    public static void PrepareContourTraining(Study.ContourSessionElement session)
    {
        gameMode = GameMode.ContourTraining;
        timeLimit = ContourGameCoordinator.PrepareContourTraining(session);
    }

    /// <summary>
    /// Force the GameMode to change even if it's currently in game
    /// </summary>
    public static void TEST_ForceGameMode(GameMode mode)
    {
        gameMode = mode;
    }
    #endregion

    #region Public - Methods

    /// <summary>
    /// Handle a state transition.
    /// </summary>
    public static void HandleTransition(GameState state)
    {
        // Static entry points reach scene-bound members through the singleton instance, so this
        // needs the component to exist in the scene.
        instance._HandleTransition(state);
    }

    /// <summary>
    /// Advance to the next level of the game, called by TrainingManager when a game completes naturally.
    /// </summary>
    public static void AdvanceLevel()
    {
        // Ending the timer first means the finished game's time is counted before
        // _ContinueGameMode compares GameTimer with the limit. If no game was being timed, this
        // logs an error but the advance still goes ahead.
        NotifyEvent(GameModeEvent.End);
        switch (gameMode)
        {
            case GameMode.ContrastTraining:
                ContrastGameCoordinator.AdvanceSubLevel();
                break;

            case GameMode.ContourTraining:
                ContourGameCoordinator.AdvanceSubLevel();
                break;

            default:
                Debug.LogError(string.Format("Unexpected GameMode: {0}", gameMode));
                break;
        }
        instance._LaunchNextGame();
    }

    /// <summary>
    /// Prepare the ScoreScreen.
    /// </summary>
    public static void PrepareModeScoreScreen(GameMode mode, Medal modeMedal, int[] scores)
    {
        // For example, ContrastTraining produces "You have completed a session of the Contrast
        // task"; an unlisted mode leaves a gap where the mode name would be.
        instance.endModeScoreUI.PrepareScoreScreen("You have completed a session of the " + GetModeText(mode) + " task", modeMedal, scores);
    }

    public static void PrepareMidModeScoreScreen(string body, int[] scores)
    {
        instance.midModeScoreUI.PrepareMidScoreScreen(body, scores);
    }

    private static string GetModeText(GameMode mode)
    {
        switch (mode)
        {
            case GameMode.ContrastTraining:
                return "Contrast";
            case GameMode.ContourTraining:
                return "Contour";
            default:
                return "";
        }
    }
    #endregion

    #region Private - Methods

    private void _LaunchNextGame()
    {
        // Either starts another game of the current mode or moves the protocol on to its next
        // element, with no countdown transition.
        if (_ContinueGameMode() == true)
        {
            _LaunchGameMode();
            return;
        }
        BGC.Study.ProtocolManager.ExecuteNextElement(playCountdownTransition: false);
    }

    private bool _ContinueGameMode()
    {
        // With study mode off, play always continues to _LaunchGameMode. Whether a game remains is
        // then decided by the mode coordinator returning MAX.
        if (StudyMode == false)
            return true;

        switch (gameMode)
        {
            case GameMode.ContrastTraining:
                // Continues while under the limit, or, once past it, when the contrast coordinator
                // chooses to override completion.
                return (GameTimer < timeLimit) || ContrastGameCoordinator.OverrideModeCompletion();

            case GameMode.ContourTraining:
                return (GameTimer < timeLimit) || ContourGameCoordinator.OverrideModeCompletion();

            default:
                Debug.LogError(string.Format("Unexpected GameMode: {0}", gameMode));
                return false;
        }
    }

    private void _LaunchGameMode()
    {
        switch (gameMode)
        {
            case GameMode.ContrastTraining:
                // The coordinator is told whether the time limit has been reached. A MAX window
                // state means no game remains, and control returns to the protocol.
                MenuManager.WindowState newControlMode = ContrastGameCoordinator.GetNextGameMode(GameTimer >= timeLimit);
                if (newControlMode == MenuManager.WindowState.MAX)
                {
                    BGC.Study.ProtocolManager.ExecuteNextElement(playCountdownTransition: false);
                    break;
                }

                // Timing starts only after a real game window has been chosen, so no Start is
                // recorded when the protocol takes over instead.
                NotifyEvent(GameModeEvent.Start);
                menuManager.SetWindowState(newControlMode, BGC.UI.Panels.ShowPanelMode.Fade);
                break;

            case GameMode.ContourTraining:
                MenuManager.WindowState controlMode = ContourGameCoordinator.GetNextGameMode(GameTimer >= timeLimit);
                if (controlMode == MenuManager.WindowState.MAX)
                {
                    BGC.Study.ProtocolManager.ExecuteNextElement(playCountdownTransition: false);
                    break;
                }

                NotifyEvent(GameModeEvent.Start);
                menuManager.SetWindowState(controlMode, BGC.UI.Panels.ShowPanelMode.Fade);
                break;

            // MAX is the state before any Prepare call, so the protocol simply moves on.
            case GameMode.MAX:
                BGC.Study.ProtocolManager.ExecuteNextElement(playCountdownTransition: false);
                break;

            default:
                Debug.LogError(string.Format("Unsupported GameMode: {0}", gameMode));
                BGC.Study.ProtocolManager.ExecuteNextElement(playCountdownTransition: false);
                break;
        }
    }

    private void _PrepScoreScreen()
    {
        // The four lists are parallel, one entry per mode entry. Contrast entries are added first
        // and Contour entries second, and the end-session screen reads them by matching index.
        var modeText = new System.Collections.Generic.List<string>();
        var modeMedal = new System.Collections.Generic.List<Medal>();
        var modeLevel = new System.Collections.Generic.List<float>();
        var modeScore = new System.Collections.Generic.List<int>();

        ContrastGameCoordinator.CollectSessionScores(modeText, modeMedal, modeLevel, modeScore);
        ContourGameCoordinator.CollectSessionScores(modeText, modeMedal, modeLevel, modeScore);

        endSessionScoreUI.PrepareScoreScreen(modeText.ToArray(), modeMedal.ToArray(), modeLevel.ToArray(), modeScore.ToArray());
    }

    /// <summary>
    /// Handle a state transition.
    /// </summary>
    private void _HandleTransition(GameState state)
    {
        // Task runs the next-game logic. Complete_Improper returns to the title window. Message
        // shows the message window. End fills the session scores before it shows the end-session
        // score window.
        switch (state)
        {
            case GameState.Task:
                _LaunchNextGame();
                break;

            case GameState.Complete_Improper:
                menuManager.SetWindowState(MenuManager.WindowState.Title, BGC.UI.Panels.ShowPanelMode.Fade);
                break;

            case GameState.Message:
                menuManager.SetWindowState(MenuManager.WindowState.Message, BGC.UI.Panels.ShowPanelMode.Fade);
                break;

            case GameState.End:
                _PrepScoreScreen();
                menuManager.SetWindowState(MenuManager.WindowState.EndSessionScoreScreen, BGC.UI.Panels.ShowPanelMode.Fade);
                break;

            default:
                Debug.LogError(string.Format("Unsupported GameState: {0}", state));
                break;
        }
    }

    #region Static

    private static string Translate(GameMode mode)
    {
        // Gives the display name for a training mode; any other mode logs an error and returns an
        // empty string.
        switch (mode)
        {
            case GameMode.ContrastTraining:
                return "Contrast";
            case GameMode.ContourTraining:
                return "Contour";
            default:
                Debug.LogError(string.Format("Unexpected GameMode: {0}", mode));
                return "";
        }
    }

    private static int TranslateMedal(Medal medal)
    {
        // Ranks medals from Gold as 3 down to Miss as 0; an unknown medal logs an error and counts
        // as 0.
        switch (medal)
        {
            case Medal.Gold:
                return 3;
            case Medal.Silver:
                return 2;
            case Medal.Bronze:
                return 1;
            case Medal.Miss:
                return 0;
            default:
                Debug.LogError(string.Format("Unexpected Medal: {0}", medal));
                return 0;
        }
    }

    private static Medal TranslateMedal(int medal)
    {
        // Reverses the ranking above, so 2 gives Silver and Silver gives 2 again. A value outside
        // 0 to 3 logs an error and returns Medal.MAX.
        switch (medal)
        {
            case 3:
                return Medal.Gold;
            case 2:
                return Medal.Silver;
            case 1:
                return Medal.Bronze;
            case 0:
                return Medal.Miss;
            default:
                Debug.LogError(string.Format("Unexpected Medal value: {0}", medal));
                return Medal.MAX;
        }
    }

    #endregion
    #endregion
}
