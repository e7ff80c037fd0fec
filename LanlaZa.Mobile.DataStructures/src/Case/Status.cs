namespace LanlaZa.Mobile.DataStructures.Case
{
    /// <summary>
    /// Approval status. Undefined (0) means not recognised.
    /// </summary>
    public enum Status
    {
        Undefined,
        Unknown = Undefined,
        Pending,
        Approved,
        Accepted = Approved,
        Rejected,
        Ok
    }
}
