namespace LanlaZa.Mobile.DataStructures.Case
{
    /// <summary>
    /// Who is to act on the pending step: the current user (Me) or someone else.
    /// </summary>
    public enum StatusInitiator
    {
        Other,
        Me,
        Current = Me,
        Nothing
    }
}
