/*
 * Writes each formatted log record as one line to a wrapped stream. Close and Dispose release the
 * writer only once, guarded by the disposed flag.
 */
using System;
using System.IO;
using System.Text;

public class StreamHandler : LogHandler, IDisposable
{
    StreamWriter _writer = null;
    bool disposed = false;


#region Constructors
    public StreamHandler(Stream stream, Encoding encoding)
    {
        _writer = new StreamWriter(stream, encoding);
    }

    public StreamHandler(Stream stream)
    {
        _writer = new StreamWriter(stream);
    }

    ~StreamHandler()
    {
        Dispose(false);
    }
#endregion



#region Methods

    public void Close()
    {
        Dispose();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }


    //---------
    // EMIT
    // - write message to stream
    //---------
    protected override void Emit(LogRecord record)
    {
        _writer.WriteLine(Format(record));
        // Flushing after every record puts each line into the stream at once instead of leaving it
        // buffered in the writer.
        _writer.Flush();
    }



    protected virtual void Dispose(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                // Only an explicit Dispose or Close reaches this; the finalizer passes false and
                // leaves the writer alone.
                _writer.Dispose();
            }

            disposed = true;
        }
    }
#endregion
}
