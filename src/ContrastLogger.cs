/*
 * Routes static and dynamic contrast task events to four sub-logs and to the shared summary log.
 * It also registers one summary column layout for the start row and one for the end row of each
 * contrast task mode. Summary keys are built as "contrast_<mode>_start" or "contrast_<mode>_end".
 * The same key helpers serve both the logging calls and the header registration, so rows and
 * headers stay matched. Sub-logs are created on first use, kept in static fields, and closed and
 * dropped together by ClearSubLogs.
 */
using UnityEngine;
using LightJson;
using BGC.Utility;
using System;
using static ContrastGameCoordinator;


/// <summary>
/// Specialized class for the logging system for static and dynamic contrast.
/// </summary>
public class ContrastLogger : LogManager
{
    #region Fields

    /// <summary>
    /// Backing fields for the lazy properties; null until the first log call, and again after
    /// ClearSubLogs.
    /// </summary>
    private static SpawnLog _spawnLog;
    private static ContrastClickLog _clickLog;
    private static ContrastChangeLog _contrastChangeLog;
    private static OrientationMatchLog _orientationMatchLog;
    #endregion

    #region Properties - Logs

    /// <summary>
    /// Lazy-load SpawnLog.
    /// </summary>
    public static SpawnLog SpawnLog
    {
        // This property is public, unlike the other three, so code outside this class can write to
        // the spawn log directly.
        get { return _spawnLog ?? (_spawnLog = new SpawnLog()); }
    }

    /// <summary>
    /// Lazy-load ContrastClickLog.
    /// </summary>
    private static ContrastClickLog ClickLog
    {
        get { return _clickLog ?? (_clickLog = new ContrastClickLog()); }
    }

    /// <summary>
    /// Lazy-load ContrastChangeLog.
    /// </summary>
    private static ContrastChangeLog ContrastChangeLog
    {
        get { return _contrastChangeLog ?? (_contrastChangeLog = new ContrastChangeLog()); }
    }

    /// <summary>
    /// Lazy-load OrientationMatchLog.
    /// </summary>
    private static OrientationMatchLog OrientationMatchLog
    {
        get { return _orientationMatchLog ?? (_orientationMatchLog = new OrientationMatchLog()); }
    }
    #endregion

    #region Static - Methods

    /// <summary>
    /// Clear the sub-loggers.
    /// </summary>
    public static void ClearSubLogs()
    {
        // Closes every sub-log that exists, then nulls all four fields, so the next call to any
        // property creates a new log.
        _spawnLog?.CloseFile();
        _clickLog?.CloseFile();
        _contrastChangeLog?.CloseFile();
        _orientationMatchLog?.CloseFile();

        _spawnLog = null;
        _clickLog = null;
        _contrastChangeLog = null;
        _orientationMatchLog = null;
    }

    /// <summary>
    /// Writes a start or end row with no values beyond the key, matching the tutorial columns,
    /// which have only the shared fields and time.
    /// </summary>
    public static void LogTutorial(bool start)
    {
        SummaryLog.LogSummary(ContrastKey(ContrastTaskMode.Tutorial, start));
    }

    /// <summary>
    /// The single value fills the sf_limit column that is registered for both the SFTest start and
    /// end keys.
    /// </summary>
    public static void LogSFTest(int sfLimit, bool start)
    {
        SummaryLog.LogSummary(ContrastKey(ContrastTaskMode.SFTest, start), sfLimit);
    }

    /// <summary>
    /// The start row holds only phase and spatial frequency. The end row below adds the threshold
    /// and step-difference values, so the two use different column lists.
    /// </summary>
    public static void LogOrientationMatchStart(int phase, float spatialFrequency)
    {
        SummaryLog.LogSummary(ContrastStartKey(ContrastTaskMode.OrientationMatch), phase, spatialFrequency);
    }

    public static void LogOrientationMatchEnd(int phase, float spatialFrequency, float contrastThreshold, float contrastStepDiff)
    {
        SummaryLog.LogSummary(ContrastEndKey(ContrastTaskMode.OrientationMatch), phase, spatialFrequency, contrastThreshold, contrastStepDiff);
    }

    public static void LogStandardContrast(ContrastGameType gameType, DistractorType distractorType, float spatialFrequency, float contrast, bool start)
    {
        // Only Static and Dynamic have summary columns registered. Any other game type is reported
        // as an error and no row is written.
        switch (gameType)
        {
            case ContrastGameType.Static:
            case ContrastGameType.Dynamic:
                // The distractor type is written as its integer value; the distractor_type mapping
                // added in AddValueMappings translates it back to a name.
                SummaryLog.LogSummary(ContrastKey(gameType, start), (int)distractorType, spatialFrequency, contrast);
                break;

            default:
                Debug.LogError(string.Format("Unexpected ContrastGameType {0}", gameType));
                break;
        }
    }

    public static void LogDynamicThreshold(float spatialFrequency, float contrast, bool start)
    {
        // Uses the DynamicThresholdTest start or end key, whose columns list spatial_frequency and
        // then contrast in this order.
        SummaryLog.LogSummary(ContrastKey(ContrastTaskMode.DynamicThresholdTest, start), spatialFrequency, contrast);
    }

    /// <summary>
    /// Log a contrast click, either valid or invalid.
    /// </summary>
    public static void LogClick(int id, ObjectType type, float x, float y, float contrast, bool validClick)
    {
        // The same click log records both valid and invalid clicks; the validClick flag is what
        // tells them apart.
        ClickLog.LogClick(id, type, x, y, contrast, validClick);
    }

    public static void LogContrastSteady(int id, ObjectType type, float contrast, float duration)
    {
        // The contrast-change methods below all write to one log, recording the steady, buzzing,
        // lerp and exerp contrast changes and the destruction of each stimulus identified by id
        // and type.
        ContrastChangeLog.LogContrastSteady(id, type, contrast, duration);
    }

    public static void LogStimDestroyed(int id, ObjectType type)
    {
        ContrastChangeLog.LogDestroyed(id, type);
    }

    public static void LogContrastBuzzing(int id, ObjectType type)
    {
        ContrastChangeLog.LogContrastBuzzing(id, type);
    }

    public static void LogContrastLerp(int id, ObjectType type, float initialContrast, float targetContrast, float duration)
    {
        ContrastChangeLog.LogContrastLerp(id, type, initialContrast, targetContrast, duration);
    }

    public static void LogContrastExerp(int id, ObjectType type, float initialContrast, float targetContrast, float duration)
    {
        ContrastChangeLog.LogContrastExerp(id, type, initialContrast, targetContrast, duration);
    }

    public static void LogOrientationMatchTrial(
        int pass, AlternateContrastTask.Phase phase, int block, int trial, float spatialFrequency, float targetOrientation, int correctPosition, int responsePosition,
        bool isCorrect, float responseContrast, float targetContrast, double reactionTime)
    {
        // Forwards every trial argument unchanged and in the same order to the orientation-match
        // log.
        OrientationMatchLog.LogTrial(pass, phase, block, trial, spatialFrequency, targetOrientation, correctPosition, responsePosition, isCorrect, responseContrast, targetContrast, reactionTime);
    }
    #endregion

    #region Header Contributions

    public static void AddColumnHeader(JsonObject columns)
    {
        // Each task mode needs one entry for its start key and one for its end key, built by the
        // same helpers the Log methods use. Every list opens with game_type, element and run and
        // ends with time; the entries between them follow, in order, the values passed after the
        // key.
        columns.Add(ContrastStartKey(ContrastTaskMode.Tutorial), new JsonArray
        {
            "game_type", "element", "run",
            "time"
        });
        columns.Add(ContrastEndKey(ContrastTaskMode.Tutorial), new JsonArray
        {
            "game_type", "element", "run",
            "time"
        });

        columns.Add(ContrastStartKey(ContrastTaskMode.SFTest), new JsonArray
        {
            "game_type", "element", "run",
            "sf_limit",
            "time"
        });
        columns.Add(ContrastEndKey(ContrastTaskMode.SFTest), new JsonArray
        {
            "game_type", "element", "run",
            "sf_limit",
            "time"
        });

        columns.Add(ContrastStartKey(ContrastTaskMode.OrientationMatch), new JsonArray
        {
            "game_type", "element", "run",
            "phase", "spatial_frequency",
            "time"
        });
        // Only the OrientationMatch end row carries extra columns; they match
        // LogOrientationMatchEnd's threshold and step-difference arguments.
        columns.Add(ContrastEndKey(ContrastTaskMode.OrientationMatch), new JsonArray
        {
            "game_type", "element", "run",
            "phase", "spatial_frequency", "contrast_threshold", "contrast_step_diff",
            "time"
        });

        // Dynamic and Static share one column layout, because LogStandardContrast writes the same
        // three values for both.
        columns.Add(ContrastStartKey(ContrastTaskMode.Dynamic), new JsonArray
        {
            "game_type", "element", "run",
            "distractor_type", "spatial_frequency", "contrast",
            "time"
        });
        columns.Add(ContrastEndKey(ContrastTaskMode.Dynamic), new JsonArray
        {
            "game_type", "element", "run",
            "distractor_type", "spatial_frequency", "contrast",
            "time"
        });

        columns.Add(ContrastStartKey(ContrastTaskMode.Static), new JsonArray
        {
            "game_type", "element", "run",
            "distractor_type", "spatial_frequency", "contrast",
            "time"
        });
        columns.Add(ContrastEndKey(ContrastTaskMode.Static), new JsonArray
        {
            "game_type", "element", "run",
            "distractor_type", "spatial_frequency", "contrast",
            "time"
        });

        columns.Add(ContrastStartKey(ContrastTaskMode.DynamicThresholdTest), new JsonArray
        {
            "game_type", "element", "run",
            "spatial_frequency", "contrast",
            "time"
        });
        columns.Add(ContrastEndKey(ContrastTaskMode.DynamicThresholdTest), new JsonArray
        {
            "game_type", "element", "run",
            "spatial_frequency", "contrast",
            "time"
        });
    }

    public static void AddValueMappings(JsonObject valueMapping)
    {
        // Lets the integer distractor_type column written by LogStandardContrast be read back as
        // enum names.
        valueMapping.Add("distractor_type", EnumUtility.ToJsonObject<DistractorType>(""));
    }

    /// <summary>
    /// Contribute Contrast Keys.
    /// </summary>
    private static string ContrastKey(ContrastGameType gameType, bool start)
    {
        // Maps a game type to the task mode of the same kind. For any other value it logs an error
        // and returns an empty key.
        switch (gameType)
        {
            case ContrastGameType.Static:
                return ContrastKey(ContrastTaskMode.Static, start);

            case ContrastGameType.Dynamic:
                return ContrastKey(ContrastTaskMode.Dynamic, start);

            default:
                Debug.LogError(string.Format("Unexpected ContrastGameType: {0}", gameType));
                return "";
        }
    }

    /// <summary>
    /// Contribute Contrast Keys.
    /// </summary>
    private static string ContrastKey(ContrastTaskMode taskMode, bool start)
    {
        // start true selects the start key and false selects the end key.
        if (start == false)
            return ContrastEndKey(taskMode);

        return ContrastStartKey(taskMode);
    }
    /// <summary>
    /// Get Contrast Start Key from a task mode.
    /// </summary>
    private static string ContrastStartKey(ContrastTaskMode taskMode)
    {
        // The enum name is placed in the key; for example, ContrastTaskMode.SFTest gives
        // "contrast_SFTest_start".
        return string.Format("contrast_{0}_start", taskMode);
    }

    /// <summary>
    /// Get Contrast End Key from a task mode.
    /// </summary>
    private static string ContrastEndKey(ContrastTaskMode taskMode)
    {
        // For example, ContrastTaskMode.Tutorial gives "contrast_Tutorial_end".
        return string.Format("contrast_{0}_end", taskMode);
    }
    #endregion
}
