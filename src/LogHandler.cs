//------------------------------------------------//
// Log Handler
// - Base of the handlers a logger hands its records to
//------------------------------------------------//

public abstract class LogHandler
{
    /// <summary>
    /// The call a logger makes for each record.
    /// </summary>
    public void Handle(LogRecord record)
    {
        Emit(record);
    }

    protected abstract void Emit(LogRecord record);

    /// <summary>
    /// "2024-01-31 12:00:00 [Warn] message"
    /// </summary>
    protected virtual string Format(LogRecord record)
    {
        return string.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2}", record.time, record.level, record.message);
    }
}
