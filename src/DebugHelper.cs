/*
 * Static logging wrappers over Unity's Debug class, each marked Conditional on the DEBUGLOG
 * symbol. When that symbol is not defined, the compiler drops every call site, including the
 * evaluation of its arguments. The overloads differ in where the context goes: first with format
 * arguments, or last as an optional parameter.
 */
using System;
using System.Diagnostics;

using UnityEngine;
using Debug = UnityEngine.Debug;

public class DebugHelper
{
    [Conditional("DEBUGLOG")]
    public static void Assert(bool comparison, string errorMessage, UnityEngine.Object context = null)
    {

    }

    [Conditional("DEBUGLOG")]
    public static void Assert(UnityEngine.Object context, bool comparison, string errorMessage, params object[] args)
    {

    }

    [Conditional("DEBUGLOG")]
    public static void Log(string logMessage, UnityEngine.Object context = null)
    {
        // The message passes through unformatted, so braces in it print as they are.
        Debug.Log(logMessage, context);
    }

    [Conditional("DEBUGLOG")]
    public static void Log(UnityEngine.Object context, string logMessage, params object[] args)
    {
        // LogFormat substitutes args into placeholders such as {0} in logMessage.
        Debug.LogFormat(context, logMessage, args);
    }

    [Conditional("DEBUGLOG")]
    public static void LogError(string errorMessage, UnityEngine.Object context = null)
    {
        Debug.LogError(errorMessage, context);
    }

    [Conditional("DEBUGLOG")]
    public static void LogError(UnityEngine.Object context, string errorMessage, params object[] args)
    {
        Debug.LogErrorFormat(context, errorMessage, args);
    }

    [Conditional("DEBUGLOG")]
    public static void LogWarning(string logMessage, UnityEngine.Object context = null)
    {
        Debug.LogWarning(logMessage, context);
    }

    [Conditional("DEBUGLOG")]
    public static void LogWarning(UnityEngine.Object context, string logMessage, params object[] args)
    {
        Debug.LogWarningFormat(context, logMessage, args);
    }
}
