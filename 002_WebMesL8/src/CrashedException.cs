/*
 * Ends the process on construction: it logs the message under "Crashed", flushes the default
 * logger, then kills the current process.
 */
using Apewer;
using System;
using System.Diagnostics;


// ReSharper disable CSharpWarnings::CS0169, CSharpWarnings::CS0414, CSharpWarnings::CS0219


#pragma warning disable CS0169, CS0414, CS0219


/// <summary>操作因异常而终止。</summary>
public sealed class CrashedException : Exception
{
    /// <summary>操作因异常而终止。</summary>
    /// <param name="message">终止的异常信息。</param>
    public CrashedException(string message = null)
    {
        Logger.Write("Crashed", message);
        Logger.Default.Flush();
        try
        {
            Process.GetCurrentProcess().Kill();
        }
        catch
        {
        }
        // Reached only if Kill threw; the recursion below has no base case, so it overflows the
        // stack, which ends the process.
        StackOverflow();
    }

    private void StackOverflow(long iterations = 0)
    {
        long i = iterations + 1;
        StackOverflow(i);
    }
}


#pragma warning restore CS0219, CS0414, CS0169
