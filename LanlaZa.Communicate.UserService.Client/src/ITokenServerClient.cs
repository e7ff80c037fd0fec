namespace LanlaZa.Communicate.UserService.Client
{
    /// <summary>
    /// Gets the user service's tokens.
    /// </summary>
    public interface ITokenServerClient
    {
    }
}
