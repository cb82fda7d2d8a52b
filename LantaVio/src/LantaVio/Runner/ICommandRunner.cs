using LantaVio.Domain;

namespace LantaVio.Runner
{
    internal interface ICommandRunner
    {
        void Prepare(Command command);

        Response RunCommand(Command command);
    }
}
