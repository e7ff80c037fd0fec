/*
 * Wraps a byte-array data handler as a keyed image store, passing existence checks, reads, writes,
 * deletes and clearing straight through under a string id.
 */
using System;

namespace LanlaZa.Mobile.Managers.Repositories
{
    public class ImageRepository
    {
        private readonly IDataHandler<byte[]> _dataHandler;

        public ImageRepository(IDataHandler<byte[]> dataHandler)
        {
            _dataHandler = dataHandler;
        }

        public bool ImageExists(string id)
        {
            return _dataHandler.Exists(id);
        }

        public byte[] GetImage(string id)
        {
            try
            {
                return _dataHandler.Read(id);
            }
            catch (Exception)
            {
                // A read that throws removes that id's entry through the handler and returns null,
                // so the exception never reaches the caller.
                Delete(id);
                return null;
            }
        }

        public void AddImage(string id, byte[] image)
        {
            _dataHandler.Write(id, image);
        }

        public void Delete(string id)
        {
            _dataHandler.Delete(id);
        }

        public void Clear()
        {
            _dataHandler.Clear();
        }
    }
}
