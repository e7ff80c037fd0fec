/*
 * Stores objects of type T as AES-encrypted JSON, one file per id in a single directory, and
 * offers in-memory Encrypt and Decrypt helpers that produce and read the same format. Each call
 * builds its own Aes object from the given key and IV, so data reads back only with the pair it
 * was written with.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;
using LanlaZa.Mobile.Managers.Logging;

namespace LanlaZa.Mobile.Managers.Handlers
{
    public class EncryptedDataHandler<T> : IDataHandler<T>
    {
        /// <summary>
        /// IncludeFields puts public fields as well as properties into the JSON; every serialize
        /// and deserialize call here uses these options, so the two sides agree.
        /// </summary>
        private static readonly JsonSerializerOptions SerializerOptions = new JsonSerializerOptions
        {
            IncludeFields = true
        };

        private readonly string _dirPath;
        private readonly byte[] _key;
        private readonly byte[] _iv;

        /// <summary>
        /// The key and IV arrays are kept by reference. Aes rejects keys that are not 16, 24 or 32
        /// bytes, and IVs that are not 16 bytes, when the first read or write assigns them.
        /// </summary>
        public EncryptedDataHandler(string directoryPath, byte[] key, byte[] iv)
        {
            Directory.CreateDirectory(directoryPath);
            _dirPath = directoryPath;
            _key = key;
            _iv = iv;
        }

        public T Read(string id)
        {
            var filePath = Path.Combine(_dirPath, id);

            // A missing file yields default(T), which is null for reference types.
            if (!File.Exists(filePath))
                return default;

            using (Aes aes = Aes.Create())
            {
                aes.Key = _key;
                aes.IV = _iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    {
                        // A zero-length file also yields default, since there is no ciphertext to
                        // decrypt.
                        if (fileStream.Length <= 0)
                            return default;
                        fileStream.Position = 0;
                        using (var cs = new CryptoStream(fileStream, decryptor, CryptoStreamMode.Read))
                        using (var sr = new StreamReader(cs))
                        {
                            // A wrong key or damaged data surfaces here as a
                            // CryptographicException or a JsonException.
                            return JsonSerializer.Deserialize<T>(sr.ReadToEnd(), SerializerOptions);
                        }
                    }
                }
            }
        }

        public void Write(string id, T data)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = _key;
                aes.IV = _iv;
                // CreateDirectory does nothing if the directory exists, and it lets a write
                // succeed after the directory was removed.
                Directory.CreateDirectory(_dirPath);

                var filePath = Path.Combine(_dirPath, id);
                using (var encryptor = aes.CreateEncryptor())
                {
                    // FileMode.Create truncates an earlier file for this id. The final padded
                    // block is written only when the crypto stream is disposed; Flush only passes
                    // the text into it.
                    using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                    using (var cs = new CryptoStream(fileStream, encryptor, CryptoStreamMode.Write))
                    using (var writer = new StreamWriter(cs))
                    {
                        var serialized = JsonSerializer.Serialize(data, SerializerOptions);
                        writer.Write(serialized);
                        writer.Flush();
                    }
                }
            }
        }

        /// <summary>
        /// leaveOpen keeps the returned MemoryStream usable after the crypto stream is disposed on
        /// return.
        /// </summary>
        public static MemoryStream Encrypt(T data, byte[] key, byte[] iv)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = iv;

                var encryptedStream = new MemoryStream();
                using (var encryptor = aes.CreateEncryptor())
                using (var cryptoStream = new CryptoStream(encryptedStream, encryptor, CryptoStreamMode.Write, leaveOpen: true))
                {
                    var serialized = JsonSerializer.SerializeToUtf8Bytes(data, SerializerOptions);
                    cryptoStream.Write(serialized, 0, serialized.Length);
                    encryptedStream.SetLength(encryptedStream.Position);
                    return encryptedStream;
                }
            }
        }

        /// <summary>
        /// Reads from the stream's current position. Disposing the reader chain also disposes
        /// dataStream.
        /// </summary>
        public static T Decrypt(MemoryStream dataStream, byte[] key, byte[] iv)
        {
            if (dataStream.Length <= 0)
                return default;

            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = iv;

                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                using (CryptoStream cs = new CryptoStream(dataStream, decryptor, CryptoStreamMode.Read))
                using (var sr = new StreamReader(cs))
                {
                    return JsonSerializer.Deserialize<T>(sr.ReadToEnd(), SerializerOptions);
                }
            }
        }

        public void Delete(string id)
        {
            var filePath = Path.Combine(_dirPath, id);

            if (File.Exists(filePath))
                File.Delete(filePath);
        }

        /// <summary>
        /// If the directory is absent nothing happens, and the next Write creates it.
        /// </summary>
        public void Clear()
        {
            if (Directory.Exists(_dirPath))
            {
                Directory.Delete(_dirPath, true);
                Directory.CreateDirectory(_dirPath);
            }
        }

        public bool Exists(string id)
        {
            var filePath = Path.Combine(_dirPath, id);
            return File.Exists(filePath);
        }
    }
}
