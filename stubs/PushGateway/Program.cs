// Stand-in push gateway as a console program: `PushGateway.exe [port]` listens on
// ws://127.0.0.1:<port>/ws (default 2255) and reads commands from standard input.
using System;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace PushGateway
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 2255;
            using (var gateway = new Gateway(port))
            {
                gateway.Log += Console.WriteLine;
                gateway.Start();
                Console.WriteLine("Push gateway stand-in on " + gateway.Url + " (PushGatewayServer = " + gateway.Url + ").");
                Console.WriteLine("Commands: devices | push <device> <JSON of the push, e.g. {\"Operation\":\"ACTION\",\"Action\":\"a1\",\"Data\":\"x\",\"WaitResponse\":true}> | quit");
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    var parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                    try
                    {
                        if (parts.Length == 1 && parts[0] == "devices")
                        {
                            foreach (var d in gateway.Devices)
                                Console.WriteLine(d.Name + (gateway.GetActiveDevice(d.Token) == d.Name ? " (活动)" : ""));
                        }
                        else if (parts.Length == 3 && parts[0] == "push")
                        {
                            var reply = gateway.Push(parts[1], JObject.Parse(parts[2]));
                            if (!reply.Wait(TimeSpan.FromSeconds(60))) Console.WriteLine("等待响应超时");
                            else Console.WriteLine(reply.Result == null ? "已推送" : "Data: " + reply.Result["Data"]);
                        }
                        else if (parts.Length > 0)
                        {
                            Console.WriteLine("未知命令：" + line);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("错误：" + ex.Message);
                    }
                }
                if (line == null) Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
