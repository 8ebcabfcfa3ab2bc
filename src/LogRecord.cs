using System;

/// <summary>
/// One message handed to the log handlers.
/// </summary>
public class LogRecord
{
    public LogLevel level;
    public string message;
    public DateTime time;

    public LogRecord(LogLevel level, string message)
    {
        this.level = level;
        this.message = message;
        this.time = DateTime.Now;
    }
}
