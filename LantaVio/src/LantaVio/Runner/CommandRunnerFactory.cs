using LantaVio.Domain;
using System;

namespace LantaVio.Runner
{
    internal class CommandRunnerFactory
    {
        public ICommandRunner GetRunner(Command command)
        {
            switch (command.Runner)
            {
                case "adobe": return new AdobeCommandRunner();
                case "csharp": return new CSharpRunner();
                case "cad": return new CadCommandRunner();
                case "rhino": return new RhinoCommandRunner();
                default: throw new Exception("未知的运行期：" + command.Runner);
            }
        }
    }
}
