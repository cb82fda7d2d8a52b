/*
 * Provides process checks, chiefly matching a process name against a delimited list of names.
 */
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

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool IsProcessAlive(Process process)
    {
        return true;
    }

    /// <summary>
    /// Whether the process is one of the binding list's names (separated by commas, semicolons,
    /// '|' or line breaks; case and ".exe" ignored). An empty list gives defaultValue.
    /// </summary>
    internal static bool IsProcessInBinding(string processName, string bindingList, bool defaultValue)
    {
        if (string.IsNullOrWhiteSpace(bindingList))
        {
            return defaultValue;
        }
        // Tested after the list check, so an empty list returns defaultValue even for a null name.
        if (string.IsNullOrEmpty(processName))
        {
            return false;
        }
        // Example: " notepad.EXE" trims to "notepad", which matches the "Notepad.exe" item of
        // "explorer;Notepad.exe".
        var name = TrimExe(processName.Trim());
        // A "\r\n" line break yields an empty entry between the two characters, which
        // RemoveEmptyEntries drops.
        foreach (var item in bindingList.Split(new[] { ',', ';', '|', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
        {
            if (string.Equals(TrimExe(item.Trim()), name, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }

    private static string TrimExe(string name)
    {
        // Removes one trailing ".exe" only, so "a.exe.exe" becomes "a.exe".
        return name.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) ? name.Substring(0, name.Length - 4) : name;
    }
}
