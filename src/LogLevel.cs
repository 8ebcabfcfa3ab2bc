/// <summary>
/// Severity of a log record, lowest first.
/// </summary>
public enum LogLevel
{
    Debug,
    Info,
    Warn,
    Error,
}
