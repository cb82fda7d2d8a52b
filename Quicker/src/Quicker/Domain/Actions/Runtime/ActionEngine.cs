using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Quicker.Common;

namespace Quicker.Domain.Actions.Runtime
{
    /// <summary>
    /// Plain stand-in for the action engine (the step designer and step runners are not part of
    /// this program): an action's Data is a command line; running the action runs it with the
    /// input value on its standard input. Its standard output is the action's result; a failure to
    /// start, a non-zero exit code or a stop is the action's error.
    /// </summary>
    public class ActionEngine
    {
        private readonly object _lock = new object();
        private readonly HashSet<Process> _running = new HashSet<Process>();

        public ActionContext Run(ActionItem action, string inputValue, ActionTrigger trigger)
        {
            var ctx = new ActionContext
            {
                ActionId = action.Id,
                ActionTitle = action.Title,
                Trigger = trigger,
                InputValue = inputValue
            };
            var (file, args) = SplitCommandLine(action.Data);
            if (string.IsNullOrEmpty(file))
            {
                ctx.SetError("功能没有可运行的内容：" + action.Title);
                return ctx;
            }
            var psi = new ProcessStartInfo(file, args)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            try
            {
                using (var process = Process.Start(psi))
                {
                    lock (_lock) _running.Add(process);
                    try
                    {
                        var errorTask = process.StandardError.ReadToEndAsync();
                        process.StandardInput.Write(inputValue ?? string.Empty);
                        process.StandardInput.Close();
                        var output = process.StandardOutput.ReadToEnd();
                        process.WaitForExit();
                        if (process.ExitCode != 0)
                        {
                            var error = errorTask.Result.Trim();
                            ctx.SetError($"运行失败（退出码 {process.ExitCode}）" + (error.Length > 0 ? "：" + error : ""));
                        }
                        else
                        {
                            ctx.ReturnResult = output.TrimEnd('\r', '\n');
                        }
                    }
                    finally
                    {
                        lock (_lock) _running.Remove(process);
                    }
                }
            }
            catch (Exception ex)
            {
                ctx.SetError("运行失败：" + ex.Message);
            }
            return ctx;
        }

        public int RunningCount
        {
            get { lock (_lock) return _running.Count; }
        }

        /// <summary>
        /// Ends every running action; each ends with an error.
        /// </summary>
        public void StopAll()
        {
            List<Process> list;
            lock (_lock) list = new List<Process>(_running);
            foreach (var p in list)
            {
                try
                {
                    if (!p.HasExited) p.Kill();
                }
                catch (InvalidOperationException)
                {
                    // Already ended.
                }
            }
        }

        /// <summary>
        /// The first token (quoted or not) is the program; the rest are its arguments.
        /// </summary>
        private static (string file, string args) SplitCommandLine(string commandLine)
        {
            var text = commandLine?.Trim();
            if (string.IsNullOrEmpty(text)) return (null, null);
            if (text[0] == '"')
            {
                var end = text.IndexOf('"', 1);
                if (end < 0) return (text.Substring(1), "");
                return (text.Substring(1, end - 1), text.Substring(end + 1).Trim());
            }
            var space = text.IndexOf(' ');
            return space < 0 ? (text, "") : (text.Substring(0, space), text.Substring(space + 1).Trim());
        }
    }
}
