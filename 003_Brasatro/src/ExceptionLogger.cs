// The product's exception logger, one for every part, under each name its callers use. It writes the exception
// and the values its caller hands on to Trace, and never throws.
using System;
using System.Diagnostics;

public static class ExceptionLogger
{
    /// <summary>
    /// The line reads "TypeName: Message [v1, v2]". For example, new InvalidOperationException("x")
    /// with values 3, null gives "System.InvalidOperationException: x [3, ]". Null values give
    /// "[]". A null exception throws inside the try, so nothing is written.
    /// </summary>
    public static void Log(Exception ex, params object[] values)
    {
        try
        {
            // The line goes to every listener registered on Trace.
            Trace.WriteLine(ex.GetType().FullName + ": " + ex.Message + " [" + string.Join(", ", values ?? new object[0]) + "]");
        }
        catch
        {
        }
    }

    /// <summary>
    /// Each alias forwards to Log unchanged. The count in a name is neither checked nor enforced,
    /// so any number of values is written.
    /// </summary>
    public static void LogError(Exception ex, params object[] values) => Log(ex, values);
    public static void LogException(Exception ex, params object[] values) => Log(ex, values);
    public static void ExceptionHandling(Exception ex, params object[] values) => Log(ex, values);
    public static void LogExceptionWith1(Exception ex, params object[] values) => Log(ex, values);
    public static void LogExceptionWith3(Exception ex, params object[] values) => Log(ex, values);
    public static void LogExceptionWith6(Exception ex, params object[] values) => Log(ex, values);
    public static void LogExceptionWith8(Exception ex, params object[] values) => Log(ex, values);
    public static void LogWithValue(Exception ex, params object[] values) => Log(ex, values);
    public static void LogWithTwoValues(Exception ex, params object[] values) => Log(ex, values);
    public static void LogWithThreeValues(Exception ex, params object[] values) => Log(ex, values);
    public static void LogWithFiveValues(Exception ex, params object[] values) => Log(ex, values);
    public static void LogWithSixValues(Exception ex, params object[] values) => Log(ex, values);

    /// <summary>
    /// As extension methods, a caught exception can log itself, for example ex.ErrorTracker(a, b).
    /// </summary>
    public static void ErrorTracker(this Exception ex, params object[] values) => Log(ex, values);
    public static void ProcessException(this Exception ex, params object[] values) => Log(ex, values);
}

/// <summary>
/// These are more names for the same logging; each writes exactly what ExceptionLogger.Log writes.
/// </summary>
public static class ErrorReporter
{
    public static void HandleException(Exception ex, params object[] values) => ExceptionLogger.Log(ex, values);
    public static void ReportGetterException(Exception ex, params object[] values) => ExceptionLogger.Log(ex, values);
    public static void ReportSetterException(Exception ex, params object[] values) => ExceptionLogger.Log(ex, values);
    public static void ReportMethodException(Exception ex, params object[] values) => ExceptionLogger.Log(ex, values);
    public static void ReportMethodLocalsException(Exception ex, params object[] values) => ExceptionLogger.Log(ex, values);
    public static void ReportHandlerLocalsException(Exception ex, params object[] values) => ExceptionLogger.Log(ex, values);
}
