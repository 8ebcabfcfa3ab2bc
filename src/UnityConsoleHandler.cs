using System;
using System.Diagnostics;
using UnityEngine;

#if NETFX_CORE
using System.Diagnostics;
#endif

//------------------------------------------------//
// Unity Console Handler
// - Emits log messages back to Log pane
//------------------------------------------------//

public class UnityConsoleHandler : LogHandler {
    public UnityConsoleHandler()
    {

    }

    protected override void Emit(LogRecord record)
    {
        //                            LOG LEVEL OUTPUT
        //------------------------------------------------------------------------------------------------
        if (record.level < LogLevel.Warn)
        {
#if UNITY_EDITOR
            UnityEngine.Debug.Log(Format(record));
#endif
        }
        else if (record.level >= LogLevel.Warn && record.level < LogLevel.Error)
        {
#if UNITY_EDITOR
            UnityEngine.Debug.LogWarning(Format(record));
#endif
        }
        else
        {
#if UNITY_EDITOR
            UnityEngine.Debug.LogError(Format(record));
#endif
        }
    }
}
