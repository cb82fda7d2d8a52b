// Replaces: the program's web API server and its helper service (see ApiServer.cs).
using System;
using System.Threading;

namespace WebApiServer
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            using (var server = new ApiServer(port))
            {
                // An optional account (USER PASSWORD after the port), unpaid and not demo.
                if (args.Length > 2)
                    server.Accounts[args[1]] = new Account { UserName = args[1], Password = args[2] };
                server.Start();
                Console.WriteLine("Web API stand-in on " + server.BaseUrl + " (ApiServer = " + server.BaseUrl
                                  + ", HelperServiceServer = " + server.HelperUrl + "). Ctrl+C stops it.");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
