using LantaVio.Domain;
using System;

namespace LantaVio.Runner
{
    internal class RhinoCommandRunner : ICommandRunner
    {
        public void Prepare(Command command)
        {
        }

        public Response RunCommand(Command command)
        {
            dynamic rhino = Activator.CreateInstance(Type.GetTypeFromProgID("Rhino.Interface"));
            rhino.RunScript(command.Data, 0);
            return new Response { IsSuccess = true };
        }
    }
}
