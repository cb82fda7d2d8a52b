namespace Quicker.Domain.Connect
{
    /// <summary>
    /// State of the push client's connection; the last two say whether the gateway counts this
    /// device as the user's active one.
    /// </summary>
    public enum ClientStatus
    {
        NotConnected = 0,
        Connecting,
        Connected,
        Error,
        ActiveState,
        NotActiveState,
    }
}
