/*
 * Stores one JSON file per id in a fixed directory, serializing values of T with System.Text.Json.
 * Read returns default(T) when the file is missing, empty or unparsable.
 */
using System;
using System.IO;
using System.Text.Json;

namespace LanlaZa.Mobile.Managers.Handlers
{
    public class DataHandler<T> : IDataHandler<T>
    {
        /// <summary>
        /// Without IncludeFields, System.Text.Json writes only properties, so types made of public
        /// fields would lose their data.
        /// </summary>
        private static readonly JsonSerializerOptions SerializerOptions = new JsonSerializerOptions
        {
            IncludeFields = true
        };

        private readonly string _dirPath;

        public DataHandler(string directoryPath)
        {
            // Creating the directory up front means Write never fails for a missing folder; the
            // call does nothing when the folder already exists.
            Directory.CreateDirectory(directoryPath);
            _dirPath = directoryPath;
        }

        public void Write(string id, T data)
        {
            // FileMode.Create creates the file or truncates it, so each write replaces all earlier
            // content.
            using var stream = new FileStream(Path.Combine(_dirPath, id), FileMode.Create, FileAccess.Write);
            byte[] bytes = JsonSerializer.SerializeToUtf8Bytes(data, SerializerOptions);
            stream.Write(bytes, 0, bytes.Length);
            stream.SetLength(stream.Position); //deletes leftovers
        }

        public T Read(string id)
        {
            string filePath = Path.Combine(_dirPath, id);
            if(!File.Exists(filePath))
            {
                return default;
            }

            using var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            if(stream.Length <= 0)
            {
                return default;
            }

            using var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            // Malformed JSON is treated like a missing file, so callers get default rather than an
            // exception.
            try
            {
                return JsonSerializer.Deserialize<T>(buffer.ToArray(), SerializerOptions);
            }
            catch(JsonException)
            {
                return default;
            }
        }

        public void Delete(string id)
        {
            string path = Path.Combine(_dirPath, id);
            if(File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public void Clear()
        {
            // Removes the whole directory with every file in it, not just one id, and then
            // recreates it empty.
            if(Directory.Exists(_dirPath))
            {
                Directory.Delete(_dirPath, true);
                Directory.CreateDirectory(_dirPath);
            }
        }

        public bool Exists(string id)
        {
            return File.Exists(Path.Combine(_dirPath, id));
        }
    }
}
