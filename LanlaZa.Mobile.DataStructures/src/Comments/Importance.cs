namespace LanlaZa.Mobile.DataStructures.Comments
{
    /// <summary>
    /// Sent to the server by name.
    /// </summary>
    public enum Importance
    {
        Medium
    }
}
