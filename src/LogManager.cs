using PhotoTriggering;

/// <summary>
/// Base of the game's loggers. The summary and trigger logs span the session; the element logs of
/// ContrastLogger and ContourLogger are closed between elements.
/// </summary>
public class LogManager
{
    #region Fields

    private static SummaryLog _summaryLog;
    private static TriggerLog _triggerLog;
    #endregion

    #region Properties - Logs

    /// <summary>
    /// Lazy-load SummaryLog.
    /// </summary>
    protected static SummaryLog SummaryLog
    {
        get { return _summaryLog ?? (_summaryLog = new SummaryLog()); }
    }

    /// <summary>
    /// Lazy-load TriggerLog.
    /// </summary>
    private static TriggerLog TriggerLog
    {
        get { return _triggerLog ?? (_triggerLog = new TriggerLog()); }
    }
    #endregion

    #region Static - Methods

    public static void LogTrigger(string mode, string subMode)
    {
        TriggerLog.LogTrigger(mode, subMode);
    }

    /// <summary>
    /// Close the logs that belong to one session element.
    /// </summary>
    public static void ClearElementLogs()
    {
        ContrastLogger.ClearSubLogs();
        ContourLogger.ClearSubLogs();
    }

    /// <summary>
    /// Close every log, the summary and trigger logs included.
    /// </summary>
    public static void ClearAllLogs()
    {
        ClearElementLogs();

        _summaryLog?.CloseFile();
        _triggerLog?.CloseFile();

        _summaryLog = null;
        _triggerLog = null;
    }
    #endregion
}
