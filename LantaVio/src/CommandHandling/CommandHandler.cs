using LantaVio.Domain;
using LantaVio.Runner;
using System;

namespace CommandHandling
{
    /// <summary>
    /// 通过 CommandRunnerFactory 取得运行器并执行命令。
    /// </summary>
    internal class CommandHandler : ICommandHandler
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(typeof(CommandHandler));

        private readonly CommandRunnerFactory _factory = new CommandRunnerFactory();

        public void Handle(Command command)
        {
            Process(command);
        }

        public Response Process(Command command)
        {
            try
            {
                var runner = _factory.GetRunner(command);
                runner.Prepare(command);
                var response = runner.RunCommand(command);
                response.Serial = command.Serial;
                return response;
            }
            catch (Exception ex)
            {
                _logger.Error("命令执行失败", ex);
                return new Response
                {
                    IsSuccess = false,
                    Serial = command.Serial,
                    Message = ex.Message,
                    StackTrace = ex.StackTrace
                };
            }
        }
    }
}
