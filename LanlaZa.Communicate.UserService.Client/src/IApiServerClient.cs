namespace LanlaZa.Communicate.UserService.Client
{
    /// <summary>
    /// Calls the user service's API.
    /// </summary>
    public interface IApiServerClient
    {
    }
}
