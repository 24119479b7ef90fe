/*
 * Runs a contrast-training session as a sequence of stages. PrepareContrastTraining stores the
 * initial, repeat and final set arrays. GetNextGameMode picks the current set from the persisted
 * StageIndex and Overtime flag, fills the shared static task properties and returns the window to
 * open, and AdvanceSubLevel moves on after each run. Static and Dynamic sets also step a persisted
 * frequency index through a window of spatial frequencies whose top follows a stored limit.
 * Contrast, reaction time and medal tallies are kept in PlayerData under keys built from game
 * type, distractor use and frequency, so PrepareTaskParameters must run before those keys are
 * read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using BGC.Mathematics;
using BGC.Users;
using BGC.Study;
using BGC.Audio;

public static class ContrastGameCoordinator
{
    /// <summary>
    /// Static and Dynamic stay in their stage while the frequency index steps through
    /// FrequencyCount values. _AdvanceTask ends the stage after one advance for Tutorial, SFTest,
    /// OrientationMatch and DynamicThresholdTest. MAX is handled as a placeholder that maps to no
    /// window.
    /// </summary>
    public enum ContrastTaskMode
    {
        Tutorial,
        SFTest,
        OrientationMatch,
        
        Static,
        Dynamic,
        DynamicThresholdTest,
        
        MAX
    }

    /// <summary>
    /// _GetGameMode derives this from StageIndex, Overtime and the three set arrays. MAX means
    /// there is nothing left to launch, and _LaunchGameMode turns it into WindowState.MAX.
    /// </summary>
    public enum ContrastMode
    {
        Initial,
        Repeat,
        Final,
        EndScoreScreen,
        MAX
    }


    /// <summary>
    /// These four values are stored through PlayerData rather than in fields, so the position in a
    /// session persists when the player is unloaded and loaded again.
    /// </summary>
    private const string STAGE_INDEX_KEY               = "Contrast.StageIndex";
    private const string FREQ_INDEX_KEY                = "Contrast.FreqIndex";
    private const string OVERTIME_KEY                  = "Contrast.Overtime";
    private const string SF_LIMIT_KEY                  = "Contrast.FreqLimit";

    /// <summary>
    /// This is the suffix of the per-condition contrast key. CurrentContrastKey prefixes it with
    /// game type, Dis or NoD, and raw frequency index, so each combination keeps its own contrast.
    /// </summary>
    private const string CONTRAST_KEY                  = "Contrast.LastContrast";
    private const string REACTION_TIME_KEY             = "Contrast.RT";
    private const string DISTRACTOR_KEY_FRAGMENT       = "Dis";
    private const string NO_DISTRACTOR_KEY_FRAGMENT    = "NoD";

    /// <summary>
    /// The counts hold the medals for the condition now running and are cleared by
    /// ResetConditionScores after a mid-mode score screen. The totals below only grow, until
    /// CleanUpElement clears them.
    /// </summary>
    private const string GOLD_COUNT_KEY                = "Contrast.GoldCount";
    private const string SILVER_COUNT_KEY              = "Contrast.SilverCount";
    private const string BRONZE_COUNT_KEY              = "Contrast.BronzeCount";
    private const string MISS_COUNT_KEY                = "Contrast.MissCount";

    private const string GOLD_TOTAL_KEY                = "Contrast.GoldTotal";
    private const string SILVER_TOTAL_KEY              = "Contrast.SilverTotal";
    private const string BRONZE_TOTAL_KEY              = "Contrast.BronzeTotal";
    private const string MISS_TOTAL_KEY                = "Contrast.MissTotal";

    private const string SCORE_KEY                     = "Contrast.Score";
    private const string LEVEL_KEY                     = "Contrast.Level";
    
    private const float TUTORIAL_SF         = 2.0f;
    private const float ALT_CONTRAST_DEMO_SF = 4.0f;

    private const int SET_SIZE              = 5;

    private const int LOWER_SET_SIZE        = 2;

    
    // ---- Set difficulty limiter ----
    
    private const int MAX_LOSS_PER_SESSION = 1;
    
    
    // ---- Contrast Timer ----
    
    private const float TIME_PER_STATIC_SCREEN = 6.0f;
    
    
    
    // ---- Static ----
    
    private const int MAX_STATIC_TARGET    = 12;
    private const int MIN_STATIC_TARGET    = 6;

    private const int STATIC_ST_DISTR      = 6;
    private const int STATIC_DY_DISTR      = 0;
    private const int STATIC_PS_DISTR      = 0;



    // ---- Dynamic ----

    private const int DYNAMIC_TARGETS      = 8;

    private const int DYNAMIC_ST_DISTR     = 3;
    private const int DYNAMIC_DY_DISTR     = 3;
    private const int DYNAMIC_PS_DISTR     = 1;



    // ---- Feedback ----

    private const float STATIC_FADE_IN     = 1.00f;
    private const float STATIC_GOLD_BASE   = 3.0f;
    private const float STATIC_GOLD_INCR   = 0.5f;
    private const float STATIC_SILV_BASE   = 0.0f;
    private const float STATIC_SILV_INCR   = 0.5f;

    private const float DYNAMIC_FADE_IN    = 2.0f;
    private const float DYNAMIC_GOLD       = 1.0f;
    private const float DYNAMIC_SILV       = 2.0f;
    
    
    // ---- Stepper ---

    private const float DEFAULT_STEP_DOWN_FACTOR = 0.95f;
    private const float ALT_STEP_DOWN_FACTOR     = 0.92f;
    
    
    // ---- Cycles Per Degree ----

    private static readonly float[] DefaultCyclesPerDegreeList = new float[]
    {
        0.5f, 1.0f, 2.0f, 4.0f, 8.0f, 16.0f, 32.0f, 64.0f
    };
    
    private static readonly float[] DefaultAltContrastCyclesPerDegreeList = new float[]
    {
        0.5f, 4.0f, 8.0f, 12.0f,
    };
    
    /// <summary>
    /// PrepareTaskParameters sets this from the current set, and OrientationMatch falls back to
    /// DefaultAltContrastCyclesPerDegreeList. While it is non-null, FrequencyCount,
    /// RawFrequencyCount, GetRawFrequency and GetFrequency all read it directly and skip the limit
    /// window.
    /// </summary>
    private static float[] OverrideCyclesPerDegreeList = null;


   
    /// <summary>
    /// PrepareContrastTraining fills these from the session element. _GetGameMode and
    /// _GetContrastSet read their lengths without null checks, so they must be set before
    /// GetNextGameMode is first called.
    /// </summary>
    private static Study.ContrastSet[] initialSets = null;
    private static Study.ContrastSet[] repeatSets  = null;
    private static Study.ContrastSet[] finalSets   = null;

    public static float CorrectThreshold { get; private set; } = 0.7f;
    public static float IncorrectThreshold { get; private set; } = 0.7f;

    /// <summary>
    /// StepUpFactor is kept as the reciprocal of StepDownFactor (1 / 0.95 ≈ 1.0526), so one step up
    /// exactly undoes one step down. PrepareTaskParameters resets both together for each task mode.
    /// </summary>
    public static float StepDownFactor { get; private set; } = DEFAULT_STEP_DOWN_FACTOR;
    public static float StepUpFactor { get; private set; } = 1.0f / DEFAULT_STEP_DOWN_FACTOR;

    public static float TaskDuration { get; private set; } = 30.0f;

    // Static Feedback

    public static float FadeInTime { get; private set; } = STATIC_FADE_IN;
    public static float GoldTime { get; private set; } = 1.0f;
    public static float SilverTime { get; private set; } = 1.0f;
    public static float BuzzTime { get; private set; } = 3.0f;
    public static float MissTime { get; private set; } = 5.0f;

    // Static Contrast Properties:
   
    public static int TargetCount { get; private set; } = DYNAMIC_TARGETS;
    public static int StaticDistractorCount { get; private set; } = 0;
    public static int DynamicDistractorCount { get; private set; } = 0;
    public static int DynamicPostDistractorCount { get; private set; } = 0;
    
    /// <summary>
    /// This is true only for Static and Dynamic sets (and unknown task modes) that are running the
    /// last frequency in the window, i.e. FrequencyIndex == FrequencyCount - 1.
    /// </summary>
    public static bool ShowScoreScreen { get; private set; } = false;

    
    // Other State Variables:
    private static ContrastGameType lastModeIntro = ContrastGameType.MAX;
    /// <summary>
    /// This is the floor that _AdvanceTask may lower FrequencyLimitIndex to. OnPlayerLoad and
    /// SubmitFrequencyLimitTest set it to one below the current limit, but never below
    /// LOWER_SET_SIZE, so the limit can drop at most one step before the floor is reset again.
    /// </summary>
    private static int _lowerFreqLimitIndex = LOWER_SET_SIZE;
    /// <summary>
    /// PrepareContrastTraining copies this from the session. It decides whether an EndScoreScreen
    /// stage follows the last set, and OverrideModeCompletion returns it.
    /// </summary>
    private static bool showFinalScoreScreen = false;
    
    // <hardware>
    
    public static bool FullResolution = true;
    
    // </hardware>
    
    
    private static string DistKeyFragment
    {
        get
        {
            if (ActiveDistractorType != DistractorType.None)
            {
                return DISTRACTOR_KEY_FRAGMENT;
            }
            else
            {
                return NO_DISTRACTOR_KEY_FRAGMENT;
            }
        }
    }

    /// <summary>
    /// When distractors are active this returns the current game type, so the source key points at
    /// the same game without distractors. Without distractors it names Dynamic, so a Static
    /// no-distractor condition starts from Dynamic's stored contrast.
    /// </summary>
    private static string DefaultSourceGameModeKey
    {
        // NOTE: If we don't have any data for a non-decoy condition,
        // start at a *HIGHER* destractor condition, if it is available!
        // If we're starting in a non-decoy condition,
        // start with Dynamic (which is always available)
        get
        {
            if (ActiveDistractorType != DistractorType.None)
            {
                return GameTypeKeyFragment;
            }
            else
            {
                return ContrastGameType.Dynamic.ToString();
            }
        }
    }

    private static string GameTypeKeyFragment
    {
        get
        {
            return CurrentContrastGameType.ToString();
        }
    }

    /// <summary>
    /// The raw index is used rather than the position in the window. The same physical frequency
    /// therefore keeps one stored contrast even after the limit moves the window.
    /// GetRawFrequencyIndex throws if FrequencyIndex is outside [0, FrequencyCount).
    /// </summary>
    private static string FrequencyKeyFragment
    {
        get
        {
            return GetRawFrequencyIndex(FrequencyIndex).ToString();
        }
    }

    /// <summary>
    /// Example: a Static game with distractors at raw index 4 gives
    /// "Static.Dis.4.Contrast.LastContrast". CurrentContrastGameType, ActiveDistractorType and
    /// FrequencyIndex must already match the running task, or the contrast is read from or written
    /// to another condition.
    /// </summary>
    private static string CurrentContrastKey
    {
        get
        {
            return GameTypeKeyFragment
                + '.' + DistKeyFragment
                + '.' + FrequencyKeyFragment
                + '.' + CONTRAST_KEY;

        }
    }
    
    private static string DefaultSourceContrastKey
    {
        // NOTE: If we don't have any data for a non-decoy condition,
        // start at a *HIGHER* decoy condition, if it is available!
        // If we're starting in a non-decoy condition,
        // start with the no-distractor condition
        // If we're starting from scratch,
        // default to a value of 0.5
        
        get
        {
            // Example: Static with distractors at raw index 3 reads
            // "Static.NoD.3.Contrast.LastContrast". Dynamic without distractors gives the same
            // string as CurrentContrastKey, so in that case the bootstrap in Contrast never
            // applies.
            return DefaultSourceGameModeKey
                + '.' + NO_DISTRACTOR_KEY_FRAGMENT
                + '.' + FrequencyKeyFragment
                + '.' + CONTRAST_KEY;
        }
    }

    private static string ReactionTimeKey
    {
        get
        {
            return GameTypeKeyFragment
                + '.' + DistKeyFragment
                + '.' + FrequencyKeyFragment
                + '.' + REACTION_TIME_KEY;
        }
    }

    /// <summary>
    /// The session number is part of the key, so success and run counts start at zero in each new
    /// protocol session and CollectSessionScores reports only the current one.
    /// </summary>
    private static string SuccessCountKey
    {
        get
        {
            return "Contrast."
                + ProtocolManager.SessionNumber
                + ".Successes";
        }
    }

    private static string RunCountKey
    {
        get
        {
            return "Contrast."
                + ProtocolManager.SessionNumber
                + ".Runs";
        }
    }



    private static int StageIndex
    {
        // The stage index counts across initialSets and then repeatSets while not in overtime. In
        // overtime it restarts at 0 and indexes finalSets.
        get { return PlayerData.GetInt(STAGE_INDEX_KEY, 0); }
        set { PlayerData.SetInt(STAGE_INDEX_KEY, value); }
    }
    
    private static int FrequencyIndex
    {
        get { return PlayerData.GetInt(FREQ_INDEX_KEY, 0); }
        set { PlayerData.SetInt(FREQ_INDEX_KEY, value); }
    }

    /// <summary>
    /// This marks the top of the frequency window; it defaults to LOWER_SET_SIZE. The setter clamps
    /// to at least LOWER_SET_SIZE, so a write of 1 stores 2.
    /// </summary>
    public static int FrequencyLimitIndex
    {
        get { return PlayerData.GetInt(SF_LIMIT_KEY, LOWER_SET_SIZE); }
        private set { PlayerData.SetInt(SF_LIMIT_KEY, Math.Max(LOWER_SET_SIZE, value)); }
    }
    
    private static bool Overtime
    {
        get { return PlayerData.GetBool(OVERTIME_KEY, false); }
        set { PlayerData.SetBool(OVERTIME_KEY, value); }
    }

    

    private static int GoldCount
    {
        get { return PlayerData.GetInt(GOLD_COUNT_KEY, 0); }
        set { PlayerData.SetInt(GOLD_COUNT_KEY, value); }
    }

    private static int SilverCount
    {
        get { return PlayerData.GetInt(SILVER_COUNT_KEY, 0); }
        set { PlayerData.SetInt(SILVER_COUNT_KEY, value); }
    }

    private static int BronzeCount
    {
        get { return PlayerData.GetInt(BRONZE_COUNT_KEY, 0); }
        set { PlayerData.SetInt(BRONZE_COUNT_KEY, value); }
    }

    private static int MissCount
    {
        get { return PlayerData.GetInt(MISS_COUNT_KEY, 0); }
        set { PlayerData.SetInt(MISS_COUNT_KEY, value); }
    }


    private static int GoldTotal
    {
        get { return PlayerData.GetInt(GOLD_TOTAL_KEY, 0); }
        set { PlayerData.SetInt(GOLD_TOTAL_KEY, value); }
    }

    private static int SilverTotal
    {
        get { return PlayerData.GetInt(SILVER_TOTAL_KEY, 0); }
        set { PlayerData.SetInt(SILVER_TOTAL_KEY, value); }
    }

    private static int BronzeTotal
    {
        get { return PlayerData.GetInt(BRONZE_TOTAL_KEY, 0); }
        set { PlayerData.SetInt(BRONZE_TOTAL_KEY, value); }
    }

    private static int MissTotal
    {
        get { return PlayerData.GetInt(MISS_TOTAL_KEY, 0); }
        set { PlayerData.SetInt(MISS_TOTAL_KEY, value); }
    }

    private static bool HasRuns
    {
        get { return RunCount > 0; }
    }

    private static int SuccessCount
    {
        get { return PlayerData.GetInt(SuccessCountKey, 0); }
        set { PlayerData.SetInt(SuccessCountKey, value); }
    }

    private static int RunCount
    {
        get { return PlayerData.GetInt(RunCountKey, 0); }
        set { PlayerData.SetInt(RunCountKey, value); }
    }

    private static int Score
    {
        get { return PlayerData.GetInt(SCORE_KEY, 0); }
        set { PlayerData.SetInt(SCORE_KEY, value); }
    }

    private static float Level
    {
        get { return PlayerData.GetFloat(LEVEL_KEY, 1.0f); }
        set { PlayerData.SetFloat(LEVEL_KEY, value); }
    }
    
    /// <summary>
    /// The order is Miss, Bronze, Silver, Gold, the same index order ReportScores reads from its
    /// argument. TotalScores below uses the same order.
    /// </summary>
    private static int[] Scores
    {
        get
        {
            return new int[4]
            {
                MissCount, BronzeCount, SilverCount, GoldCount
            };
        }
    }

    private static int[] TotalScores
    {
        get
        {
            return new int[4]
            {
                MissTotal, BronzeTotal, SilverTotal, GoldTotal
            };
        }
    }
    
    /// <summary>
    /// Without an override the window holds min(5, limit) frequencies. A limit of 3 gives 3
    /// frequencies, and a limit of 7 gives 5.
    /// </summary>
    private static int FrequencyCount
    {
        get
        {
            return OverrideCyclesPerDegreeList?.Length ?? Math.Min(SET_SIZE, FrequencyLimitIndex);
        }
    }
    
    public static int RawFrequencyCount
    {
        get
        {
            return OverrideCyclesPerDegreeList?.Length ?? DefaultCyclesPerDegreeList.Length;
        }
    }

    public static float GetRawFrequency(int index)
    {
        // When an override list is set, the index refers to that list rather than
        // DefaultCyclesPerDegreeList. An index past the end of the chosen list throws
        // IndexOutOfRangeException.
        return OverrideCyclesPerDegreeList?[index] ?? DefaultCyclesPerDegreeList[index]; 
    }

    
    
    /// <summary>
    /// The stored value is unbounded, but readers see it clamped to [0, 2]. With no stored value
    /// the default is 2.0, the slowest value, which yields the fewest static targets.
    /// </summary>
    public static float ReactionTime
    {
        get
        {
            return GeneralMath.Clamp(RawReactionTime, 0.0f, 2.0f);
        }
        set
        {
            RawReactionTime = value;
        }
    }
    
    private static float RawReactionTime
    {
        get
        {
            return PlayerData.GetFloat(ReactionTimeKey, 2.0f);
        }
        set
        {
            PlayerData.SetFloat(ReactionTimeKey, value);
        }
    }



    private static float RawContrast
    {
        get
        {
            return PlayerData.GetFloat(CurrentContrastKey, 0.5f);
        }
        set
        {
            PlayerData.SetFloat(CurrentContrastKey, value);
        }
    }
    
    /// <summary>
    /// With distractors active the value from the no-distractor condition is raised by three up
    /// steps. With the default factor, 0.3 × 1.0526³ ≈ 0.35, so a new distractor condition starts
    /// at a slightly higher contrast than its no-distractor source.
    /// </summary>
    private static float RawSourceContrast
    {
        get
        {
            if (ActiveDistractorType != DistractorType.None)
            {
                return StepUpFactor
                    * StepUpFactor
                    * StepUpFactor
                    * PlayerData.GetFloat(DefaultSourceContrastKey, 0.5f);
            }
            else
            {
                return PlayerData.GetFloat(DefaultSourceContrastKey, 0.5f);
            }
        }
    }
    
    public static float Contrast
    {
        get
        {
            // NOTE: If the key doesn't exist, we're just starting out in
            // this Contrast condition, and need to bootstrap from the
            // quivalent contrast conditions.
            // If those don't exist either, then we're starting from scratch,
            // in which case, defaulting to the new contrast is fine.
            
            if (!PlayerData.HasKey(CurrentContrastKey) && PlayerData.HasKey(DefaultSourceContrastKey))
            {
                // This branch is taken only until the first write to CurrentContrastKey. After
                // that the condition's own stored value is used. Both paths clamp to [0, 0.5], so
                // even a raised source stays at most 0.5.
                return GeneralMath.Clamp(RawSourceContrast, 0.0f, 0.5f);
            }
            else
            {
                return GeneralMath.Clamp(RawContrast, 0.0f, 0.5f);
            }
        }
        set
        {
            RawContrast = value;
        }
    }

    /// <summary>
    /// GetDistractorContrastMod returns 1 for every listed distractor type, so this equals
    /// Contrast.
    /// </summary>
    public static float DistractorContrast
    {
        get
        {
            return Contrast * GetDistractorContrastMod();
        }
    }



    public static ContrastGameType CurrentContrastGameType { get; private set; }
    
    public static float CyclesPerDegree { get; private set; }
    
    public static DistractorType ActiveDistractorType { get; private set; }

    /// <summary>
    /// Reading this property has a side effect. It returns true once after CurrentContrastGameType
    /// changes and records the type, so each read after that returns false until the type changes
    /// again.
    /// </summary>
    public static bool ShowModeIntro
    {
        get
        {
            if (lastModeIntro != CurrentContrastGameType)
            {
                lastModeIntro = CurrentContrastGameType;
                return true;
            }
            
            return false;
        }
    }




    /// <summary>
    /// Only the session position and the medal counts and totals are reset. FrequencyLimitIndex,
    /// the per-session run and success counts, Score, Level and the stored contrasts and reaction
    /// times are left unchanged.
    /// </summary>
    public static void CleanUpElement()
    {
        StageIndex = 0;
        FrequencyIndex = 0;
        Overtime = false;

        GoldCount = 0;
        GoldTotal = 0;
        SilverCount = 0;
        SilverTotal = 0;
        BronzeCount = 0;
        BronzeTotal = 0;
        MissCount = 0;
        MissTotal = 0;
    }

    public static void OnPlayerLoad()
    {
        ActiveDistractorType         = DistractorType.None;
        CurrentContrastGameType      = ContrastGameType.MAX;
        CyclesPerDegree              = 1.0f;
        // The floor is recomputed from the stored limit, so each load allows at most one decrement
        // in _AdvanceTask. Example: limit 6 gives a floor of 5, and limit 2 gives 2, which allows
        // none.
        _lowerFreqLimitIndex         = Math.Max(LOWER_SET_SIZE, FrequencyLimitIndex - 1);
        
        // NOTE: Nice and simple - anything smaller is low res, everything else is "full res".
        FullResolution = ((Screen.width >= 1920) && (Screen.height >= 1080));
    }

    public static void OnPlayerUnload()
    {
        ActiveDistractorType    = DistractorType.None;
        CurrentContrastGameType = ContrastGameType.MAX;
        CyclesPerDegree         = 1.0f;
    }

    
    /// <summary>
    /// With an override list the index is used as is. Otherwise it is mapped through the limit
    /// window first, so positions 0 and 1 stay on the lowest frequencies and the higher positions
    /// shift up.
    /// </summary>
    public static float GetFrequency(int index)
    {
        return OverrideCyclesPerDegreeList?[index] ?? GetRawFrequency(GetRawFrequencyIndex(index));
    }
    
    /// <summary>
    /// For limits above SET_SIZE, positions from LOWER_SET_SIZE upward shift by (limit - 5).
    /// Example: limit 7 maps positions 0..4 to raw 0, 1, 4, 5, 6, which is 0.5, 1, 8, 16, 32 cycles
    /// per degree. At limit 5 or below the mapping is the identity.
    /// </summary>
    private static int GetRawFrequencyIndex(int index)
    {
        if ((index < 0) || (index >= FrequencyCount))
        {
            throw new ArgumentException($"index must be in range [0, {FrequencyCount})");
        }
        
        int newIndex = index;

        // NOTE: This is contingent on GetFrequency().
        if ((index >= LOWER_SET_SIZE) && (FrequencyLimitIndex > SET_SIZE))
        {
            newIndex += FrequencyLimitIndex - SET_SIZE;
        }
        
        return newIndex;
    }

    /// <summary>
    /// The limit can only rise here, because the larger of the old and new values is kept. The
    /// decrement floor is then set one below the result.
    /// </summary>
    public static void SubmitFrequencyLimitTest(int newLimit)
    {
        FrequencyLimitIndex = Math.Max(newLimit, FrequencyLimitIndex);
        _lowerFreqLimitIndex = Math.Max(LOWER_SET_SIZE, FrequencyLimitIndex - 1);
    }






    /// <returns>The duration of the game mode to be prepared.</returns>
    public static float PrepareContrastTraining(Study.ContrastSessionElement session)
    {
        // The transient state is reset so that the first GetNextGameMode rebuilds it from the
        // first set. Clearing lastModeIntro makes ShowModeIntro report true for the first game
        // type.
        ActiveDistractorType         = DistractorType.None;
        CurrentContrastGameType      = ContrastGameType.MAX;
        CyclesPerDegree              = 1.0f;
        lastModeIntro                = ContrastGameType.MAX;

        showFinalScoreScreen         = session.showScoreScreen;
        
        initialSets                  = session.initialSets;
        repeatSets                   = session.repeatSets;
        finalSets                    = session.finalSets;
        
        return session.timer;
    }

    /// <summary>
    /// The session is built around a single initial set with no frequency override and a 30 second
    /// duration. The game type is set first so that the intro is suppressed for it. GetNextGameMode
    /// then applies PrepareTaskParameters, which sets the type and distractor again from the set.
    /// </summary>
    public static void TEST_PrepareContrastSession(ContrastTaskMode taskMode, DistractorType distractorType, float cyclesPerDegree)
    {
        CleanUpElement();
        
        initialSets = new Study.ContrastSet[]
        {
            new Study.ContrastSet(taskMode, distractorType, null, 30.0f)
        };
        
        switch (taskMode)
        {
            case ContrastTaskMode.Tutorial:
            case ContrastTaskMode.SFTest:
            case ContrastTaskMode.OrientationMatch:
                CurrentContrastGameType = ContrastGameType.Static;
                break;
            case ContrastTaskMode.Static:
                CurrentContrastGameType = ContrastGameType.Static;
                break;
            case ContrastTaskMode.Dynamic:
                CurrentContrastGameType = ContrastGameType.Dynamic;
                break;
            case ContrastTaskMode.DynamicThresholdTest:
                CurrentContrastGameType = ContrastGameType.DynamicThresholdTest;
                break;
        }
        
        lastModeIntro = CurrentContrastGameType;
        ActiveDistractorType = distractorType;
        CyclesPerDegree = cyclesPerDegree;
        
        // CleanUpElement has just cleared Overtime and StageIndex, so this resolves to the Initial
        // stage and configures the single test set. The returned window state is discarded.
        GetNextGameMode(false);
        
        GameModeCoordinator.TEST_ForceGameMode(GameMode.ContrastTraining);
    }

    public static bool OverrideModeCompletion()
    {
        return showFinalScoreScreen;
    }
    
    /// <summary>
    /// When overtime is first requested and any condition medals are pending, the mid score screen
    /// is returned instead and Overtime stays false. SetUpMidScoreScreen clears those counts, so
    /// the next call with overtime true switches to the final sets.
    /// </summary>
    public static MenuManager.WindowState GetNextGameMode(bool overtime)
    {
        if (overtime && !Overtime)
        {
            if ((GoldCount > 0) || (SilverCount > 0) || (BronzeCount > 0) || (MissCount > 0))
            {
                SetUpMidScoreScreen();
                return MenuManager.WindowState.MidModeScoreScreen;
            }

            // Stage and frequency restart at 0 because in overtime StageIndex indexes finalSets
            // from its start.
            Overtime = overtime;
            StageIndex = 0;
            FrequencyIndex = 0;
        }
        
        ContrastMode mode = _GetGameMode();
        return _LaunchGameMode(mode);
    }

    /// <summary>
    /// The title comes from the set at the current StageIndex, so this must run before the stage
    /// advances. The condition counts are cleared right after they are handed over, which lets the
    /// overtime switch in GetNextGameMode go ahead on the next call.
    /// </summary>
    public static void SetUpMidScoreScreen()
    {
        GameModeCoordinator.PrepareMidModeScoreScreen($"Contrast\n{GameModeName(_GetContrastSet().taskMode)}", Scores);
        ResetConditionScores();
    }
    
    private static void _SetUpEndScoreScreen()
    {
        // If RunCount is 0 and SuccessCount is 0, this is NaN and every comparison fails, which
        // gives Bronze. Example: 7 successes in 10 runs gives 0.7, which is Silver.
        float percentage = (float)SuccessCount / RunCount;
        Medal overallMedal = Medal.Gold;
        
        if (percentage >= 0.80f)
        {
            overallMedal = Medal.Gold;
        }
        else if (percentage >= 0.70f)
        {
            overallMedal = Medal.Silver;
        }
        else
        {
            overallMedal = Medal.Bronze;
        }
        
        GameModeCoordinator.PrepareModeScoreScreen(GameMode.ContrastTraining, overallMedal, TotalScores);
    }
    
    /// <summary>
    /// Returns true when the current stage is finished and StageIndex should move on. An
    /// EndScoreScreen stage always counts as finished.
    /// </summary>
    private static bool _AdvanceCurrentStage()
    {
        switch (_GetGameMode())
        {
            case ContrastMode.Initial:
            case ContrastMode.Repeat:
            case ContrastMode.Final:
                return _AdvanceTask();
            case ContrastMode.EndScoreScreen:
                return true;
            default:
                Debug.LogError($"Unsupported {nameof(ContrastMode)}: {_GetGameMode()}");
                return true;
        }
    }

    private static bool _AdvanceTask()
    {
        Study.ContrastSet contrastSet = _GetContrastSet();

        switch (contrastSet.taskMode)
        {
            case ContrastTaskMode.Tutorial:
            case ContrastTaskMode.SFTest:
            case ContrastTaskMode.DynamicThresholdTest:
            case ContrastTaskMode.OrientationMatch:
                return true;
            case ContrastTaskMode.Static:
            case ContrastTaskMode.Dynamic:
                // On the last frequency of a no-distractor Static or Dynamic set, a raw stored
                // contrast above 0.5 lowers the frequency limit by one, but only while it is above
                // the floor. RawContrast is read under the key of the task just configured, so
                // PrepareTaskParameters must have run for this set.
                if ((contrastSet.distractorType == DistractorType.None)
                    && ((FrequencyIndex >= FrequencyCount - 1) && (RawContrast > 0.5f))
                    && (FrequencyLimitIndex > _lowerFreqLimitIndex))
                {
                    FrequencyLimitIndex--;
                }

                // The stage ends once the index reaches FrequencyCount. If the limit was just
                // lowered, FrequencyCount may have shrunk, so the stage can end one frequency
                // early.
                int freq = FrequencyIndex + 1;
                FrequencyIndex = freq;

                return (freq >= FrequencyCount);
            default:
                Debug.LogError($"Unsupported {nameof(ContrastTaskMode)}: {contrastSet.taskMode}");
                return true;
        }
    }

    /// <summary>
    /// When the stage is finished, the next stage starts at frequency 0. PlayerData.Save runs on
    /// every call, so progress within a stage is also saved.
    /// </summary>
    public static void AdvanceSubLevel()
    {
        if (_AdvanceCurrentStage())
        {
            StageIndex++;
            FrequencyIndex = 0;
        }

        PlayerData.Save();
    }

    /// <summary>
    /// One entry is added per list only when this session has runs. The level and score added are
    /// the values before this session's medal bonus, which is then added to the stored totals.
    /// Calling this twice therefore applies the bonus twice.
    /// </summary>
    public static void CollectSessionScores(List<string> headers, List<Medal> medals, List<float> levels, List<int> scores)
    {
        if (HasRuns)
        {
            headers.Add("Contrast");

            float percentage = (float)SuccessCount / RunCount;
            Medal medal = Medal.Gold;
            
            if (percentage >= 0.80f)
            {
                medal = Medal.Gold;
            }
            else if (percentage >= 0.70f)
            {
                medal = Medal.Silver;
            }
            else
            {
                medal = Medal.Bronze;
            }

            medals.Add(medal);

            levels.Add(Level);
            scores.Add(Score);
            
            Level += EndSessionScoreUI.GetLevelValue(medal);
            Score += EndSessionScoreUI.GetScoreValue(medal);
        }
    }

    /// <summary>
    /// The array needs at least four entries, ordered Miss, Bronze, Silver, Gold. Each entry is
    /// added both to the condition count and to the running total, and every call counts one run.
    /// </summary>
    public static void ReportScores(int[] scores)
    {
        MissCount += scores[0];
        MissTotal += scores[0];
        BronzeCount += scores[1];
        BronzeTotal += scores[1];
        SilverCount += scores[2];
        SilverTotal += scores[2];
        GoldCount += scores[3];
        GoldTotal += scores[3];

        // A run counts as a success when Silver and Gold make up at least 60% of medals. Example:
        // [1, 1, 2, 1] gives 3 / 5 = 0.6, a success. All zeros give 0 / 0 = NaN, which is not
        // counted.
        float good = scores[2] + scores[3];
        float poor = scores[1] + scores[0];
        float total = poor + good;
        
        if ((good / total) >= 0.6)
        {
            SuccessCount++;
        }

        RunCount++;
    }

    public static void ResetConditionScores()
    {
        MissCount = 0;
        BronzeCount = 0;
        SilverCount = 0;
        GoldCount = 0;
    }

    private static float GetDistractorContrastMod()
    {
        switch (ActiveDistractorType)
        {
            case DistractorType.None:
                return 1f;

            case DistractorType.Shape_All:
            case DistractorType.Shape_A:
            case DistractorType.Shape_B:
                return 1f;

            case DistractorType.Gaussian:
            case DistractorType.ScratchyNoise:
            case DistractorType.ScratchyNoise_Matched:
            case DistractorType.Noise:
            case DistractorType.TunedNoise:
                return 1f;

            case DistractorType.Gaussian_AND_Shape:
            case DistractorType.Noise_AND_Shape:
            case DistractorType.TunedNoise_AND_Gaussian:
            case DistractorType.TunedNoise_AND_ScratchyNoise_Matched:
                return 1f;

            case DistractorType.Gabor:
            case DistractorType.BroadGabor:
                return 1f;

            case DistractorType.Random:
                return 1f;

            default:
                Debug.LogError($"Unexpected {nameof(DistractorType)} {ActiveDistractorType}");
                return 1f;
        }
    }

    /// <summary>
    /// In overtime, finalSets are played in order, then an optional end screen. Otherwise
    /// initialSets come first. If repeatSets has any entries, every later stage is Repeat, and the
    /// end screen or MAX only follows the initial sets when there are no repeat sets.
    /// </summary>
    private static ContrastMode _GetGameMode()
    {
        if (Overtime)
        {
            if (StageIndex < finalSets.Length)
            {
                return ContrastMode.Final;
            }
            else if ((StageIndex == finalSets.Length) && showFinalScoreScreen)
            {
                // The end screen appears only at exactly one past the last final set. Any later
                // index gives MAX, so advancing past the screen ends the mode.
                return ContrastMode.EndScoreScreen;
            }

            return ContrastMode.MAX;
        }

        int stage = StageIndex;

        if (stage < initialSets.Length)
        {
            return ContrastMode.Initial;
        }
        else
        {
            stage -= initialSets.Length;

            if (repeatSets.Length != 0)
            {
                return ContrastMode.Repeat;
            }
            else
            {
                if ((stage == 0) && showFinalScoreScreen)
                {
                    return ContrastMode.EndScoreScreen;
                }

                return ContrastMode.MAX;
            }
        }
    }

    /// <summary>
    /// For set-based modes the shared task properties are filled before the window state is
    /// returned. The window opened for that state reads them.
    /// </summary>
    private static MenuManager.WindowState _LaunchGameMode(ContrastMode mode)
    {
        switch (mode)
        {
            case ContrastMode.Initial:
            case ContrastMode.Repeat:
            case ContrastMode.Final:
                Study.ContrastSet set = _GetContrastSet();
                PrepareTaskParameters(set);
                return _GetWindowState(set.taskMode);
            case ContrastMode.EndScoreScreen:
                _SetUpEndScoreScreen();
                return MenuManager.WindowState.EndModeScoreScreen;
            case ContrastMode.MAX:
                return MenuManager.WindowState.MAX;
            default:
                Debug.LogError($"Unexpected {nameof(ContrastMode)}: {mode}");
                return MenuManager.WindowState.MAX;
        }
    }

    /// <summary>
    /// The override list is assigned first because FrequencyCount and GetFrequency, used below,
    /// depend on it. Task modes other than Static, Dynamic, DynamicThresholdTest and the default
    /// case leave TargetCount at its previous value.
    /// </summary>
    private static void PrepareTaskParameters(in Study.ContrastSet contrastSet)
    {
        OverrideCyclesPerDegreeList = contrastSet.cyclesPerDegreeList;
        TaskDuration = contrastSet.taskDuration;
        Debug.Log($"Task Duration: {TaskDuration}");
        
        switch (contrastSet.taskMode)
        {
            case ContrastTaskMode.Tutorial:
                ActiveDistractorType = DistractorType.None;
                CurrentContrastGameType = ContrastGameType.Dynamic;
                CyclesPerDegree = TUTORIAL_SF;
                StaticDistractorCount = 0;
                DynamicDistractorCount = 0; 
                DynamicPostDistractorCount = 0;
                FadeInTime = DYNAMIC_FADE_IN;
                GoldTime = DYNAMIC_GOLD;
                SilverTime = DYNAMIC_SILV;
                StepDownFactor = DEFAULT_STEP_DOWN_FACTOR;
                StepUpFactor = 1.0f / DEFAULT_STEP_DOWN_FACTOR;
                ShowScoreScreen = false;
                return;
            case ContrastTaskMode.SFTest:
                ActiveDistractorType = DistractorType.None;
                CurrentContrastGameType = ContrastGameType.Dynamic;
                CyclesPerDegree = ALT_CONTRAST_DEMO_SF;
                StaticDistractorCount = 0;
                DynamicDistractorCount = 0;
                DynamicPostDistractorCount = 0;
                FadeInTime = DYNAMIC_FADE_IN;
                GoldTime = DYNAMIC_GOLD;
                SilverTime = DYNAMIC_SILV;
                StepDownFactor = DEFAULT_STEP_DOWN_FACTOR;
                StepUpFactor = 1.0f / DEFAULT_STEP_DOWN_FACTOR;
                ShowScoreScreen = false;
                return;
            case ContrastTaskMode.OrientationMatch:
                ActiveDistractorType = DistractorType.BroadGabor;
                CurrentContrastGameType = ContrastGameType.Dynamic;
                CyclesPerDegree = ALT_CONTRAST_DEMO_SF;
                // A set's own list takes precedence. Only when the set supplies none does
                // OrientationMatch use its four-entry default list.
                if (OverrideCyclesPerDegreeList == null)
                {
                    OverrideCyclesPerDegreeList = DefaultAltContrastCyclesPerDegreeList;
                }
                StaticDistractorCount = 0;
                DynamicDistractorCount = 0;
                DynamicPostDistractorCount = 0;
                FadeInTime = DYNAMIC_FADE_IN;
                GoldTime = DYNAMIC_GOLD;
                SilverTime = DYNAMIC_SILV;
                StepDownFactor = ALT_STEP_DOWN_FACTOR;
                StepUpFactor = 1.0f / ALT_STEP_DOWN_FACTOR;
                ShowScoreScreen = false;
                return;
            case ContrastTaskMode.Dynamic:
                ActiveDistractorType = contrastSet.distractorType;
                CurrentContrastGameType = ContrastGameType.Dynamic;
                // FrequencyIndex is a position in the window, so GetFrequency maps it through the
                // override list or the limit mapping. It throws if the index is not below
                // FrequencyCount.
                CyclesPerDegree = GetFrequency(FrequencyIndex);
                if (ActiveDistractorType == DistractorType.None) {
                    StaticDistractorCount = 0;
                    DynamicDistractorCount = 0; 
                    DynamicPostDistractorCount = 0;
                }
                else {
                    StaticDistractorCount = DYNAMIC_ST_DISTR;
                    DynamicDistractorCount = DYNAMIC_DY_DISTR;
                    DynamicPostDistractorCount = DYNAMIC_PS_DISTR;
                }
                TargetCount = DYNAMIC_TARGETS;
                FadeInTime = DYNAMIC_FADE_IN;
                GoldTime = DYNAMIC_GOLD;
                SilverTime = DYNAMIC_SILV;
                StepDownFactor = DEFAULT_STEP_DOWN_FACTOR;
                StepUpFactor = 1.0f / DEFAULT_STEP_DOWN_FACTOR;
                ShowScoreScreen = FrequencyIndex == (FrequencyCount - 1);
                return;
            case ContrastTaskMode.DynamicThresholdTest:
                ActiveDistractorType = DistractorType.None;
                CurrentContrastGameType = ContrastGameType.DynamicThresholdTest;
                CyclesPerDegree = GetFrequency(FrequencyIndex);
                StaticDistractorCount = 0;
                DynamicDistractorCount = 0; 
                DynamicPostDistractorCount = 0;
                TargetCount = DYNAMIC_TARGETS;
                FadeInTime = DYNAMIC_FADE_IN;
                GoldTime = DYNAMIC_GOLD;
                SilverTime = DYNAMIC_SILV;
                StepDownFactor = DEFAULT_STEP_DOWN_FACTOR;
                StepUpFactor = 1.0f / DEFAULT_STEP_DOWN_FACTOR;
                ShowScoreScreen = false;
                return;
            case ContrastTaskMode.Static:
                ActiveDistractorType = contrastSet.distractorType;
                CurrentContrastGameType = ContrastGameType.Static;
                CyclesPerDegree = GetFrequency(FrequencyIndex);
                if (ActiveDistractorType == DistractorType.None)
                {
                    StaticDistractorCount = 0;
                    DynamicDistractorCount = 0;
                    DynamicPostDistractorCount = 0;
                }
                else
                {
                    StaticDistractorCount = STATIC_ST_DISTR;
                    DynamicDistractorCount = STATIC_DY_DISTR;
                    DynamicPostDistractorCount = STATIC_PS_DISTR;
                }
                // The target count is round(7 / ReactionTime), clamped to [6, 12]. Example: RT 1.0
                // gives 7 targets. RT 2.0 gives 3.5, which Math.Round rounds to even as 4, then
                // clamped to 6. RT 0.5 gives 14, clamped to 12.
                TargetCount = GeneralMath.Clamp((int)System.Math.Round(7.0f/ReactionTime), MIN_STATIC_TARGET, MAX_STATIC_TARGET); //target count
                FadeInTime = STATIC_FADE_IN;
                // Both windows grow by 0.5 per target. With 7 targets, GoldTime is 3 + 3.5 = 6.5
                // and SilverTime is 0 + 3.5 = 3.5.
                GoldTime = STATIC_GOLD_BASE + (STATIC_GOLD_INCR * TargetCount);
                SilverTime = STATIC_SILV_BASE + (STATIC_SILV_INCR * TargetCount);
                StepDownFactor = DEFAULT_STEP_DOWN_FACTOR;
                StepUpFactor = 1.0f / DEFAULT_STEP_DOWN_FACTOR;
                ShowScoreScreen = FrequencyIndex == (FrequencyCount - 1);
                return;
            case ContrastTaskMode.MAX:
                ActiveDistractorType = DistractorType.None;
                CurrentContrastGameType = ContrastGameType.Dynamic;
                // NaN marks that this mode has no spatial frequency.
                CyclesPerDegree = float.NaN;
                StaticDistractorCount = 0;
                DynamicDistractorCount = 0; 
                DynamicPostDistractorCount = 0;
                FadeInTime = DYNAMIC_FADE_IN;
                GoldTime = DYNAMIC_GOLD;
                SilverTime = DYNAMIC_SILV;
                StepDownFactor = DEFAULT_STEP_DOWN_FACTOR;
                StepUpFactor = 1.0f / DEFAULT_STEP_DOWN_FACTOR;
                ShowScoreScreen = false;
                return;
            default:
                Debug.LogError($"Unsupported {nameof(ContrastTaskMode)}: {contrastSet.taskMode}");
                CurrentContrastGameType = ContrastGameType.Dynamic;
                ActiveDistractorType = DistractorType.None;
                // The unknown-mode fallback uses entry 2 of the active list directly, bypassing
                // the limit mapping.
                CyclesPerDegree = GetRawFrequency(2);
                StaticDistractorCount = 0;
                DynamicDistractorCount = 0;
                DynamicPostDistractorCount = 0;
                TargetCount = DYNAMIC_TARGETS;
                FadeInTime = DYNAMIC_FADE_IN;
                GoldTime = DYNAMIC_GOLD;
                SilverTime = DYNAMIC_SILV;
                StepDownFactor = DEFAULT_STEP_DOWN_FACTOR;
                StepUpFactor = 1.0f / DEFAULT_STEP_DOWN_FACTOR;
                ShowScoreScreen = FrequencyIndex == (FrequencyCount - 1);
                return;
        }
    }

    /// <summary>
    /// For Static and Dynamic, the decoy suffix comes from the set at the current StageIndex, not
    /// from the mode argument. An unknown mode logs an error and yields an empty name.
    /// </summary>
    private static string GameModeName(ContrastTaskMode mode)
    {
        switch (mode)
        {
            case ContrastTaskMode.Tutorial                  : return "Tutorial";
            case ContrastTaskMode.SFTest                    : return "Spatial Frequency Test";
            case ContrastTaskMode.OrientationMatch          : return "Orientation Match";
            case ContrastTaskMode.DynamicThresholdTest      : return "Dynamic Threshold Test";
            case ContrastTaskMode.Dynamic                   : return (_GetContrastSet().distractorType != DistractorType.None) ? "Dynamic (With Decoys)" : "Dynamic";
            case ContrastTaskMode.Static                    : return (_GetContrastSet().distractorType != DistractorType.None) ? "Static (With Decoys)" : "Static";
            case ContrastTaskMode.MAX                       : return "TEST";
            default                                         :
                Debug.LogError($"Unexpected {nameof(ContrastTaskMode)}: {mode}");
                return "";
        }
    }

    /// <summary>
    /// Static and Dynamic share the ContrastTask window and differ only in the properties
    /// PrepareTaskParameters sets.
    /// </summary>
    private static MenuManager.WindowState _GetWindowState(ContrastTaskMode mode)
    {
        switch (mode)
        {
            case ContrastTaskMode.Tutorial                  : return MenuManager.WindowState.ContrastTutorial;
            case ContrastTaskMode.SFTest                    : return MenuManager.WindowState.SFLimitTask;
            case ContrastTaskMode.OrientationMatch          : return MenuManager.WindowState.AltContrastTask;
            case ContrastTaskMode.Static                    :
            case ContrastTaskMode.Dynamic                   : return MenuManager.WindowState.ContrastTask;
            case ContrastTaskMode.DynamicThresholdTest      : return MenuManager.WindowState.DynamicThresholdTask;
            case ContrastTaskMode.MAX                       : return MenuManager.WindowState.MAX;
            default                                         :
                Debug.LogError($"Unsupported {nameof(ContrastTaskMode)}: {mode}");
                return MenuManager.WindowState.MAX;
        }
    }

    /// <summary>
    /// This mirrors _GetGameMode's stage layout, so StageIndex selects a final, initial or repeat
    /// set in the same way.
    /// </summary>
    private static Study.ContrastSet _GetContrastSet()
    {
        if (Overtime)
        {
            if (StageIndex >= finalSets.Length)
            {
                Debug.LogError("Past Final ContrastSet End.  We shouldn't get here.");
                // Past the end of finalSets this logs an error and returns default(ContrastSet)
                // instead of throwing.
                return default(Study.ContrastSet);
            }
            return finalSets[StageIndex];
        }
        else
        {
            int stage = StageIndex;
            
            if (stage < initialSets.Length)
            {
                return initialSets[stage];
            }
            else
            {
                stage -= initialSets.Length;
                
                // Repeat sets cycle with no end. Example: with 2 initial and 3 repeat sets, stage
                // 6 gives 4 % 3 = 1, so repeatSets[1] is used. With no repeat sets this modulo
                // throws DivideByZeroException, so it must only be reached in Repeat mode.
                return repeatSets[stage % repeatSets.Length];
            }
        }
    }
}
