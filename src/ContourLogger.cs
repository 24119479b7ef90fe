/*
 * Routes Contour task events to two sub-logs and to the shared summary log, and supplies the
 * Contour summary column layout and enum value mappings for log headers. Each sub-log is created
 * on first use through its private property and kept in a static field. ClearSubLogs closes and
 * drops both, so the next log call opens a fresh instance. Contour and click records are stamped
 * with Epoch.Time when the call is made.
 */
using UnityEngine;
using BGC.Utility;
using LightJson;
using System;
using static ContourGameCoordinator;


/// <summary>
/// Specialized class for the logging system for Contour.
/// </summary>
public class ContourLogger : LogManager
{
    #region Fields

    /// <summary>
    /// Backing fields for the lazy properties below; null means no sub-log is open yet, or it was
    /// cleared.
    /// </summary>
    private static ContourLog _contourLog;
    private static ContourClickLog _contourClickLog;
    #endregion

    #region Properties - Logs

    /// <summary>
    /// Lazy-load ContourLog.
    /// </summary>
    private static ContourLog ContourLog
    {
        // Builds the log the first time it is read, then returns the same instance until
        // ClearSubLogs resets the field.
        get { return _contourLog ?? (_contourLog = new ContourLog()); }
    }

    /// <summary>
    /// Log for Contour clicks.
    /// </summary>
    private static ContourClickLog ContourClickLog
    {
        get { return _contourClickLog ?? (_contourClickLog = new ContourClickLog()); }
    }

    #endregion

    #region Static - Methods

    /// <summary>
    /// Clear the sub-loggers.
    /// </summary>
    public static void ClearSubLogs()
    {
        // Files are closed before the references are dropped, so nothing is left open. The
        // null-conditional skips logs that were never created.
        _contourLog?.CloseFile();
        _contourClickLog?.CloseFile();

        _contourLog = null;
        _contourClickLog = null;
    }

    /// <summary>
    /// Log a summary of contour task parameters.
    /// </summary>
    public static void LogSummary(ContourMode contourMode, ContourClass contourClass, ContourRegeneration contourRegen, ContourAdaptiveParameter contourParameter)
    {
        SummaryLog.LogSummary(contourMode, contourClass, contourRegen, contourParameter);
    }

    /// <summary>
    /// Log a contour stimulus.
    /// </summary>
    public static void LogContour(int trial, ObjectType type, int inducers, float orientationJitter, float spatialJitter, float x, float y, float w, float h)
    {
        // The timestamp is taken here, so it records when the event was logged rather than when
        // the caller produced the values.
        ContourLog.LogContour(trial, type, inducers, orientationJitter, spatialJitter, x, y, w, h, Epoch.Time);
    }

    /// <summary>
    /// Log a contour click.
    /// </summary>
    public static void LogClick(int trial, ObjectType type, float x, float y, bool validClick)
    {
        ContourClickLog.LogClick(trial, type, x, y, validClick, Epoch.Time);
    }
    #endregion

    #region Header Contributions

    public static void AddColumnHeader(JsonObject columns)
    {
        // Keyed by the Contour game type name. The middle four columns match, in order, the four
        // values LogSummary passes after its key, and "time" must stay the final column.
        columns.Add(GameType.Contour.ToString(), new JsonArray
        {
            "game_type", "element", "run", 
            "contour_mode", "contour_class", "contour_regen", "contour_parameter", 
            "time" // ensure time is last
        });
    }

    public static void AddValueMappings(JsonObject valueMapping)
    {
        // Each enum column gets a name-to-value table, so the numeric values in summary rows can
        // be mapped back to enum names.
        valueMapping.Add("contour_mode", EnumUtility.ToJsonObject<ContourMode>(""));
        valueMapping.Add("contour_class", EnumUtility.ToJsonObject<ContourClass>(""));
        valueMapping.Add("contour_regen", EnumUtility.ToJsonObject<ContourRegeneration>(""));
        valueMapping.Add("contour_parameter", EnumUtility.ToJsonObject<ContourAdaptiveParameter>(""));
    }
    #endregion
}
