/*
 * Keep-alive interval value of 45, in units the code leaves unstated.
 */
namespace Quicker.Connection.Connect
{
    public class Consts
    {
        public const int KeepAliveInterval = 45;
    }
}
