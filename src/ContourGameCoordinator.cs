/*
 * Steps a contour training session through tutorial, pre-test, training, repeat and final
 * post-test stages, with its progress kept in PlayerData so it can resume. PrepareContourTraining
 * or TEST_ContourTraining loads the stage lists, and GetNextGameMode turns the saved stage and
 * parameter indices into a mode and the menu window to open. The running task calls ReportScores
 * with its medal counts and then AdvanceSubLevel to step the indices. _GetGameMode and
 * _GetContourSet walk the same stage layout and must be kept in step. CollectSessionScores turns
 * the session's averaged success rate into a medal, level and score.
 */
using System.Collections.Generic;
using UnityEngine;
using BGC.Users;
using BGC.Mathematics;
using BGC.Study;

public static class ContourGameCoordinator
{
    /// <summary>
    /// MAX stands for no further contour stage and maps to MenuManager.WindowState.MAX.
    /// </summary>
    public enum ContourMode
    {
        Tutorial,
        ContourPreTest,
        ContourTask,
        ContourPostTest,
        EndScoreScreen,
        MAX
    }

    /// <summary>
    /// These keys carry no session number, so their values persist across sessions until
    /// CleanUpElement resets the per-element ones.
    /// </summary>
    private const string STAGE_INDEX_KEY = "Contour.StageIndex";
    private const string PARAM_INDEX_KEY = "Contour.ParamIndex";
    private const string OVERTIME_KEY    = "Contour.Overtime";
    private const string GOLD_COUNT_KEY  = "Contour.GoldCount";
    private const string SILVER_COUNT_KEY= "Contour.SilverCount";
    private const string BRONZE_COUNT_KEY= "Contour.BronzeCount";
    private const string MISS_COUNT_KEY  = "Contour.MissCount";
    private const string SCORE_KEY       = "Contour.Score";
    private const string LEVEL_KEY       = "Contour.Level";

    /// <summary>
    /// Keyed by ProtocolManager.SessionNumber, so run counts and success sums start at zero in each
    /// new session.
    /// </summary>
    private static string RunCountKey       => $"Contour.{ProtocolManager.SessionNumber}.Runs";
    private static string SuccessCountKey   => $"Contour.{ProtocolManager.SessionNumber}.SuccessRates";

    /// <summary>
    /// Each property reads or writes PlayerData directly on every access; nothing is cached in this
    /// class.
    /// </summary>
    private static int        StageIndex {  get => PlayerData.GetInt(STAGE_INDEX_KEY, 0);     set => PlayerData.SetInt(STAGE_INDEX_KEY, value); }
    private static int       ParamIndex {  get => PlayerData.GetInt(PARAM_INDEX_KEY, 0);     set => PlayerData.SetInt(PARAM_INDEX_KEY, value); }
    private static bool        Overtime {  get => PlayerData.GetBool(OVERTIME_KEY, false);   set => PlayerData.SetBool(OVERTIME_KEY, value); }
    private static int        GoldCount {  get => PlayerData.GetInt(GOLD_COUNT_KEY, 0);      set => PlayerData.SetInt(GOLD_COUNT_KEY, value); }
    private static int      SilverCount {  get => PlayerData.GetInt(SILVER_COUNT_KEY, 0);    set => PlayerData.SetInt(SILVER_COUNT_KEY, value); }
    private static int      BronzeCount {  get => PlayerData.GetInt(BRONZE_COUNT_KEY, 0);    set => PlayerData.SetInt(BRONZE_COUNT_KEY, value); }
    private static int        MissCount {  get => PlayerData.GetInt(MISS_COUNT_KEY, 0);      set => PlayerData.SetInt(MISS_COUNT_KEY, value); }

    private static int        RunCount {  get => PlayerData.GetInt(RunCountKey, 0);      set => PlayerData.SetInt(RunCountKey, value); }
    private static double SuccessRateSum {  get => PlayerData.GetDouble(SuccessCountKey, 0);   set => PlayerData.SetDouble(SuccessCountKey, value); }

    /// <summary>
    /// Score and Level are never reset here; CollectSessionScores raises them at the end of each
    /// session. Level starts at 1.
    /// </summary>
    private static int          Score {  get => PlayerData.GetInt(SCORE_KEY, 0);    set => PlayerData.SetInt(SCORE_KEY, value); }
    private static float        Level {  get => PlayerData.GetFloat(LEVEL_KEY, 1);  set => PlayerData.SetFloat(LEVEL_KEY, value); }

    private static bool       HasRuns => RunCount > 0;
    /// <summary>
    /// The order is miss, bronze, silver, gold, matching the order of the array passed to
    /// ReportScores.
    /// </summary>
    private static int[]       Scores => new int[] { MissCount, BronzeCount, SilverCount, GoldCount };

    // Training parameters
    public static float TaskDuration            { get; private set; }   = 120;
    public static float FadeInTime              { get; private set; }   = 0.5f;
    public static float GoldTime                { get; private set; }   = 2.5f;
    public static float SilverTime              { get; private set; }   =  3f;
    public static float MissTime                { get; private set; }   =  4f;
    public static ContourAdaptiveParameter TaskContourParameter { get; private set; } = ContourAdaptiveParameter.OrientationJitter;
    public static ContourClass TaskContourClass { get; private set; } = ContourClass.Circle_General;
    public static ContourRegeneration TaskContourRegen { get; private set; } = ContourRegeneration.None;
    public static bool TaskContourDistractor    { get; private set; } = false;

    // The training sets that we follow
    private static Study.ContourSet[]         pretestSets = null;
    private static Study.ContourSet[]         initialSets = null;
    private static Study.ContourSet[]          repeatSets = null;
    private static Study.ContourSet[]           finalSets = null;
    private static ContourAdaptiveParameter[] defaultParameters =  null;
    /// <summary>
    /// A set's own parameter list overrides the session defaults. Both the ParamIndex bound in
    /// _AdvanceCurrentStage and the lookup in _SetVariousParams use the same choice.
    /// </summary>
    private static ContourAdaptiveParameter[] CurrentParameters => _GetContourSet().contourParameters ?? defaultParameters;
    private static bool                       includeTutorial = false;
    private static bool                   showFinalScoreScreen = false;

    /// <summary>
    /// Resets only the progress within this element. Run counts, success sums, score and level stay
    /// as they are.
    /// </summary>
    public static void CleanUpElement()
    {
        StageIndex = 0;
        ParamIndex = 0;
        Overtime = false;
        GoldCount = 0;
        SilverCount = 0;
        BronzeCount = 0;
        MissCount = 0;
    }

    public static void OnPlayerLoad()
    {
    }

    public static void OnPlayerUnload()
    {
    }

    /// <summary>
    /// This reads the fields set by PrepareContourTraining, so it is only meaningful after that
    /// call.
    /// </summary>
    public static bool OverrideModeCompletion()
    {
        return showFinalScoreScreen || 0 < finalSets.Length;
    }

    /// <summary>
    /// The return value is the session timer minus the time reserved for the final sets, at
    /// TaskDuration per parameter. For example, a 1800 timer and final sets with 3 own parameters
    /// and 2 defaults reserve (3+2)*120 = 600, leaving 1200.
    /// </summary>
    public static float PrepareContourTraining(Study.ContourSessionElement session)
    {
        includeTutorial = session.includeTutorial;
        showFinalScoreScreen = session.showScoreScreen;

        pretestSets = session.pretestSets;
        initialSets = session.initialSets;
        repeatSets = session.repeatSets;
        finalSets = session.finalSets;

        // When the session supplies no defaults, two are used, so a set without its own list runs
        // two parameter passes.
        if (0 == session.defaultParameters.Length)
        {
            // We be getting complicated!  Late Training default parameters are 
            // expected to be provided by Protocols but...
            defaultParameters = new ContourAdaptiveParameter[] { ContourAdaptiveParameter.OrientationJitter, ContourAdaptiveParameter.Count };
        }
        else
        {
            defaultParameters = session.defaultParameters;
        }

        TaskDuration = 120;

        float finalSetsDuration = 0;
        foreach (var finalSet in finalSets)
        {
            // A final set with a null parameter list counts as many passes as the defaults.
            var parameterCount = finalSet.contourParameters?.Length ?? defaultParameters.Length;
            finalSetsDuration += (TaskDuration * parameterCount);
        }

        return session.timer - finalSetsDuration;
    }

    /// <summary>
    /// Builds a single-stage run with no tutorial, pre-test, repeat or final sets. When that one
    /// set is done, the normal path returns MAX; an overtime call reaches the score screen, since
    /// StageIndex 0 equals the empty finalSets length.
    /// </summary>
    public static void TEST_ContourTraining(
            ContourClass contourClass,
            ContourAdaptiveParameter parameter,
            float timer,
            bool distractors = false,
            ContourRegeneration regen = ContourRegeneration.None
            )
    {
        CleanUpElement();
        includeTutorial = false;
        showFinalScoreScreen = true;

        initialSets = new Study.ContourSet[] { new Study.ContourSet(contourClass, regen, distractors) };
        pretestSets = new Study.ContourSet[0];
        repeatSets = new Study.ContourSet[0];
        finalSets = new Study.ContourSet[0];
        defaultParameters = new ContourAdaptiveParameter[] { parameter };
        TaskDuration = timer;
        // The returned window state is discarded; the call only sets the Task* properties and logs
        // the summary.
        GetNextGameMode(false);
    }

    public static MenuManager.WindowState GetNextGameMode(bool overtime)
    {
        // Only the first overtime request resets the indices. Later calls keep the final-phase
        // progress, and Overtime stays set until CleanUpElement.
        if (overtime && !Overtime)
        {
            Overtime = overtime;
            StageIndex = 0;
            ParamIndex = 0;
        }

        var gameMode = _GetGameMode();
        return _LaunchGameMode(gameMode);
    }


    /// <summary>
    /// All four lists receive one entry together, or none if no run was reported this session.
    /// </summary>
    public static void CollectSessionScores(List<string> headers, List<Medal> medals, List<float> levels, List<int> scores)
    {
        if (HasRuns)
        {
            headers.Add("Contour");
            // This averages the per-run fractions. For example, a sum of 2.4 over 3 runs gives
            // 0.8, which is Gold; 0.7 up to below 0.8 is Silver, and anything lower is Bronze.
            double successRatio = SuccessRateSum / RunCount;
            Medal medal = successRatio >= 0.80 ? Medal.Gold : ( successRatio >= 0.70 ? Medal.Silver : Medal.Bronze );
            medals.Add(medal);
            levels.Add(Level);
            scores.Add(Score);
            // Level and score are recorded before they are raised, so the lists show the values
            // the session started with.
            Level += EndSessionScoreUI.GetLevelValue(medal);
            Score += EndSessionScoreUI.GetScoreValue(medal);
        }
    }

    /// <summary>
    /// Returns true when the whole stage is done. Task stages finish only after every parameter in
    /// CurrentParameters has had a pass, while the tutorial and score screen finish after one call.
    /// </summary>
    private static bool _AdvanceCurrentStage()
    {
        ContourMode mode = _GetGameMode();
        switch (mode)
        {
            case ContourMode.Tutorial:
                return true;

            case ContourMode.EndScoreScreen:
                return true;

            case ContourMode.ContourPreTest:
            case ContourMode.ContourTask:
            case ContourMode.ContourPostTest:
                // With two parameters, the first call moves ParamIndex to 1 and returns false, and
                // the second moves it to 2 and returns true.
                ParamIndex += 1;
                return ParamIndex >= CurrentParameters.Length;

            default:
                // MAX also arrives here, so it is logged and treated as a finished stage.
                Debug.LogError($"Unsupported ContourMode: {_GetGameMode()}");
                return true;
        }
    }

    /// <summary>
    /// Expects at least four entries in the order miss, bronze, silver, gold.
    /// </summary>
    public static void ReportScores(int[] scores)
    {
        MissCount += scores[0];
        BronzeCount += scores[1];
        SilverCount += scores[2];
        GoldCount += scores[3];
        RunCount += 1;
        // Each run adds the share of silver and gold hits out of 22, clamped to 0..1, so 11 silver
        // or gold hits add 0.5. SuccessRateSum is therefore a sum of per-run fractions.
        SuccessRateSum += GeneralMath.Clamp01( (scores[2] + scores[3]) / 22.0 );
    }

    public static void AdvanceSubLevel()
    {
        if (_AdvanceCurrentStage())
        {
            StageIndex += 1;
            ParamIndex = 0;
        }

        // Saving after each step keeps the stored indices in line with the progress made, so a
        // reload resumes at the next pass.
        PlayerData.Save();
    }

    /// <summary>
    /// Outside overtime, StageIndex counts through the tutorial (if any), then the pre-test sets,
    /// then the initial sets, then the repeats. For example, with a tutorial, 1 pre-test and 2
    /// initial sets, stage 0 is Tutorial, stage 1 is PreTest, and stages 2 to 3 and every stage
    /// after are Task, provided repeat sets exist.
    /// </summary>
    private static ContourMode _GetGameMode()
    {
        if (Overtime)
        {
            // In overtime, each final set is a post-test. The index one past the last final set is
            // the score screen when that screen is enabled; every other index gives MAX.
            if (StageIndex < finalSets.Length)
            {
                return ContourMode.ContourPostTest;
            }
            else if ((StageIndex == finalSets.Length) && showFinalScoreScreen)
            {
                return ContourMode.EndScoreScreen;
            }
            else
            {
                return ContourMode.MAX;
            }
        }

        int currStageIndex = StageIndex;

        if (includeTutorial)
        {
            if (0 == currStageIndex)
            { return ContourMode.Tutorial; }
            currStageIndex -= 1;
        }

        if (currStageIndex < pretestSets.Length)
        {
            return ContourMode.ContourPreTest;
        }
        currStageIndex -= pretestSets.Length;

        if (currStageIndex < initialSets.Length)
        {
            return ContourMode.ContourTask;
        }
        currStageIndex -= initialSets.Length;

        // Every index past the initial sets is a task stage for as long as repeat sets exist, so
        // this phase has no end of its own.
        return (0 == repeatSets.Length) ? ContourMode.MAX : ContourMode.ContourTask;
    }

    private static MenuManager.WindowState _LaunchGameMode(ContourMode mode)
    {
        // The Task* properties must be set before logging, because the summary reads them.
        _SetVariousParams(mode);

        switch (mode)
        {
            case ContourMode.Tutorial:
            case ContourMode.ContourPreTest:
            case ContourMode.ContourTask:
            case ContourMode.ContourPostTest:
                ContourLogger.LogSummary(mode, TaskContourClass, TaskContourRegen, TaskContourParameter);
                break;

            case ContourMode.EndScoreScreen:
            case ContourMode.MAX:
                break;

            default:
                Debug.LogError($"Unexpected ContourMode: {mode}");
                break;
        }

        return _GetWindowState(mode);
    }

    /// <summary>
    /// All three task modes share one window; they differ only in the set chosen by
    /// _SetVariousParams.
    /// </summary>
    private static MenuManager.WindowState _GetWindowState(ContourMode mode)
    {
        switch (mode)
        {
            case ContourMode.Tutorial:
                return MenuManager.WindowState.ContourTutorial;
            case ContourMode.ContourPreTest:
            case ContourMode.ContourTask:
            case ContourMode.ContourPostTest:
                return MenuManager.WindowState.SimpleContourTask;
            case ContourMode.EndScoreScreen:
                return MenuManager.WindowState.EndModeScoreScreen;
            case ContourMode.MAX:
                return MenuManager.WindowState.MAX;
            default:
                Debug.LogError($"Unsupported ContourMode: {mode}");
                return MenuManager.WindowState.MAX;
        }
    }

    /// <summary>
    /// The tutorial uses fixed settings with no adaptive parameter. The task modes take the class,
    /// regeneration and distractor flag from the current set, and the parameter at ParamIndex from
    /// its list or the defaults.
    /// </summary>
    private static void _SetVariousParams(ContourMode mode)
    {
        switch (mode)
        {
            case ContourMode.Tutorial:
                TaskContourRegen = ContourRegeneration.None;
                TaskContourClass = ContourClass.Circle_General;
                TaskContourParameter = ContourAdaptiveParameter.None;
                TaskContourDistractor = false;
                break;
           case ContourMode.ContourPreTest:
            case ContourMode.ContourTask:
            case ContourMode.ContourPostTest:
                var currSet = _GetContourSet();
                TaskContourClass = currSet.contourClass;
                TaskContourRegen = currSet.contourRegeneration;
                TaskContourParameter = currSet.contourParameters?[ParamIndex] ?? defaultParameters[ParamIndex];
                TaskContourDistractor = currSet.distractors;
                break;
            case ContourMode.EndScoreScreen:
                // The score screen uses the same averaged success thresholds as
                // CollectSessionScores, along with the accumulated medal counts.
                double successRatio = SuccessRateSum / RunCount;
                Medal medal = successRatio >= 0.80 ? Medal.Gold : ( successRatio >= 0.70 ? Medal.Silver : Medal.Bronze );
                GameModeCoordinator.PrepareModeScoreScreen(GameMode.ContourTraining, medal, Scores);
                break;
            default:
                Debug.LogError($"Unsupported ContourMode: {mode}");
                break;
        }
    }

    /// <summary>
    /// This mirrors the index layout of _GetGameMode but returns the set itself. It is only used
    /// for the pre-test, task and post-test modes.
    /// </summary>
    private static Study.ContourSet _GetContourSet()
    {
        if (Overtime)
        {
            if (StageIndex >= finalSets.Length)
            { 
                Debug.LogError($"Past Final ContourSet End.  We shouldn't get here.");
                // A placeholder set with ContourClass.MAX is returned here rather than indexing
                // past the final sets.
                return new Study.ContourSet(ContourClass.MAX, ContourRegeneration.None, false);
            }
            return finalSets[StageIndex];
        }

        int currStageIndex = StageIndex;

        if (includeTutorial) { currStageIndex -= 1; }

        // First, pre-test
        if (currStageIndex < pretestSets.Length)
        {
            return pretestSets[currStageIndex];
        }

        currStageIndex -= pretestSets.Length;

        // Next, initial training sets
        if (currStageIndex < initialSets.Length)
        {
            return initialSets[currStageIndex];
        }

        // Repeat sets cycle without end. For example, with 2 repeat sets, a remaining index of 5
        // selects repeatSets[1].
        currStageIndex -= initialSets.Length;

        // Fianlly, some number of repeats of the last contour
        return repeatSets[currStageIndex % repeatSets.Length ];
    }

}
