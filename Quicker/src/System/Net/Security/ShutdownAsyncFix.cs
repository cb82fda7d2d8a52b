/*
 * Gives SslStream a ShutdownAsync extension that returns a completed task and never touches the
 * stream.
 */
namespace System.Net.Security
{
    using System.Threading.Tasks;

    public static class ShutdownAsyncFix
    {
        public static Task ShutdownAsync(this SslStream stream)
        {
            return Task.CompletedTask;
        }
    }
}
