/*
 * Keyed storage contract for T: check, read, write, delete one entry, clear all.
 */
namespace LanlaZa.Mobile.Managers
{
    public interface IDataHandler<T>
    {
        bool Exists(string id);
        T Read(string id);
        void Write(string id, T data);
        void Delete(string id);
        void Clear();
    }
}
