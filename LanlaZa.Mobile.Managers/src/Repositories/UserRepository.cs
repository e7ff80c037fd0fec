/*
 * Holds the user record in memory and on disk. Save replaces the record and writes it, and
 * WriteTransaction lets a caller edit the current record through a ref delegate before it is
 * saved.
 */
using LanlaZa.Mobile.DataStructures.User;

namespace LanlaZa.Mobile.Managers.Repositories
{
    public class UserRepository
    {
        private const string FILENAME = "UserData";
        private readonly IDataHandler<User> _dataHandler;

        public User Data { get; private set; }
        private readonly object _readWriteLock = new object();

        public UserRepository(IDataHandler<User> dataHandler)
        {
            _dataHandler = dataHandler;
            // Data is default when no file exists or the file cannot be parsed.
            Data = _dataHandler.Read(FILENAME);
        }

        public void Save(User data)
        {
            lock(_readWriteLock)
            {
                Data = data;
                _dataHandler.Write(FILENAME, Data);
            }
        }

        public void Clear()
        {
            lock(_readWriteLock)
            {
                _dataHandler.Clear();
                Data = default;
            }
        }
    }

    public static class UserRepositoryExtension
    {
        /// <summary>
        /// The delegate receives the record by ref, so it can change fields of a value-type record
        /// or swap in a new one. Whatever it leaves in user is saved.
        /// </summary>
        public static void WriteTransaction(this UserRepository repository, Transaction<User> transaction)
        {
            User user = repository.Data;
            transaction.Invoke(ref user);
            repository.Save(user);
        }

        public delegate void Transaction<T>(ref T item);
    }
}
