namespace LanlaZa.Mobile.DataStructures.Case
{
    /// <summary>
    /// Role of an actor on a case. An unrecognised role is None (the role converter names it Neutral).
    /// </summary>
    public enum ActorRole
    {
        None,
        Neutral = None,
        Designer,
        Doctor,
        Manufacturer,
        Scanner,
        Viewer
    }
}
