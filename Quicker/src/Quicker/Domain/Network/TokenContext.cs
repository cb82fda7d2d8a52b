namespace Quicker.Domain.Network
{
    /// <summary>
    /// Gives the push client the token of the signed-in account; empty when nobody is signed in.
    /// </summary>
    public class TokenContext
    {
        public string GetToken()
        {
            return AppState.DataService?.AccountToken ?? string.Empty;
        }
    }
}
