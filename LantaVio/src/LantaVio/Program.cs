using CommandHandling;
using LantaVio.Domain;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

[assembly: InternalsVisibleTo("Quicker.Tests")]

namespace LantaVio
{
    /// <summary>
    /// 从标准输入逐行读取 JSON 命令，每条命令向标准输出写一行 JSON 响应，直到输入结束。
    /// 日志写到标准错误。
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            var utf8 = new UTF8Encoding(false);
            Console.SetError(new StreamWriter(Console.OpenStandardError(), utf8) { AutoFlush = true });
            var layout = new log4net.Layout.PatternLayout("%date %-5level %logger - %message%newline");
            var appender = new log4net.Appender.ConsoleAppender { Target = "Console.Error", Layout = layout };
            appender.ActivateOptions();
            log4net.Config.BasicConfigurator.Configure(appender);

            var input = new StreamReader(Console.OpenStandardInput(), utf8);
            var output = new StreamWriter(Console.OpenStandardOutput(), utf8) { AutoFlush = true };
            var handler = new CommandHandler();
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (string.IsNullOrWhiteSpace(line))
                {
                    continue;
                }
                Response response;
                try
                {
                    response = handler.Process(JsonConvert.DeserializeObject<Command>(line));
                }
                catch (JsonException ex)
                {
                    response = new Response { IsSuccess = false, Message = ex.Message };
                }
                output.WriteLine(JsonConvert.SerializeObject(response));
            }
        }
    }
}
