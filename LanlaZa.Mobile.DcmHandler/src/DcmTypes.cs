using System;
using System.Collections.Generic;

namespace LanlaZa.Mobile.DcmHandler
{
    public enum HpsAndDcmFileFormatVersion
    {
        V10,
        V11,
        V12
    }

    /// <summary>
    /// Asked for the key of an encrypted file, with the file's properties and the number of keys
    /// already tried; returning null gives up.
    /// </summary>
    public delegate string HpsAndDcmEncryptionKeyQueryCallback(IReadOnlyDictionary<string, string> fileProperties, int attemptCount);

    public class DcmEncryptionException : Exception
    {
        public DcmEncryptionException(string message) : base(message)
        {
        }
    }

    public class TextureLoadingException : Exception
    {
        public TextureLoadingException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// A file's properties as read; callers take the unordered read-only view.
    /// </summary>
    public class OrderPreservingDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> _values = new Dictionary<TKey, TValue>();

        public IReadOnlyDictionary<TKey, TValue> ReadOnlyUnordered => _values;

        public bool ContainsKey(TKey key)
        {
            return _values.ContainsKey(key);
        }

        public void Add(TKey key, TValue value)
        {
            _values.Add(key, value);
        }
    }
}
