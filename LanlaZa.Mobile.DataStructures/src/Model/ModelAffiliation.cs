namespace LanlaZa.Mobile.DataStructures.Model
{
    /// <summary>
    /// Which jaw (or other owner) a model belongs to.
    /// </summary>
    public enum ModelAffiliation
    {
        Unknown,
        Upper,
        Lower,
        FullArch,
        Reference,
        Own,
        CLIENT,
        CLIENT_OUTER,
        CLIENT_COMBINATION
    }
}
