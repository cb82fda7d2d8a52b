using LantaVio.Domain;
using System.IO;
using System.Runtime.InteropServices;

namespace LantaVio.Runner
{
    internal class AdobeCommandRunner : ICommandRunner
    {
        public const string Soft_Photoshop = "photoshop";

        private dynamic _app;

        public void Prepare(Command command)
        {
            var progId = command.SubTarget;
            _app = Marshal.GetActiveObject(progId);
        }

        public Response RunCommand(Command command)
        {
            switch (command.Operation)
            {
                case "dojavascript":
                    _app.DoJavaScript(command.Data, null, null);
                    break;
                case "dojavascriptfile":
                    _app.DoJavaScriptFile(command.Data, null, null);
                    break;
                default:
                    throw new InvalidDataException("不支持的命令：" + command.Operation);
            }
            return new Response { IsSuccess = true };
        }
    }
}
