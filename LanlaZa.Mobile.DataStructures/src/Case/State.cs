namespace LanlaZa.Mobile.DataStructures.Case
{
    /// <summary>
    /// Design step a case has reached. Undefined (0) means not recognised; the state converter's names are aliases of the ones the case uses.
    /// </summary>
    public enum State
    {
        Undefined,
        Unknown = Undefined,
        Created,
        Scanned,
        MarginLineDesigned,
        MarginLineDefined = MarginLineDesigned,
        CADDesigned,
        Designed = CADDesigned,
        Designing,
        PendingCredits,
        Prioritized,
        Deleted,
        Archived
    }
}
