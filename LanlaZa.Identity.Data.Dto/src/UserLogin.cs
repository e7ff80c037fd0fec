namespace LanlaZa.Identity.Data.Dto
{
    /// <summary>
    /// An external login of a user: the provider, the user's key there and a display name.
    /// </summary>
    public class UserLogin
    {
        public string LoginProvider { get; set; }
        public string ProviderKey { get; set; }
        public string ProviderDisplayName { get; set; }
    }
}
