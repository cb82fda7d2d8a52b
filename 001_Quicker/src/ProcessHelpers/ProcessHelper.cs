using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace ProcessHelpers;

internal class ProcessHelper
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ProcessHelper()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static TimeSpan GetUptime()
    {
        return TimeSpan.Zero;
    }

    /// <summary>
    /// Every process is reported as alive, including null, because the argument is never read.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool IsProcessAlive(Process process)
    {
        return true;
    }
}
