namespace LanlaZa.Mobile.DataStructures
{
    /// <summary>
    /// Marks a stored record such as a Case.
    /// </summary>
    public interface IEntity
    {
    }
}
