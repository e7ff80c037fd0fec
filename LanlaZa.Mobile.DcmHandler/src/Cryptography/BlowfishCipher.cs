using System.IO;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace LanlaZa.Security.Cryptography
{
    /// <summary>
    /// Blowfish over whole 8-byte blocks (the caller pads and truncates), handed on to
    /// BouncyCastle's Blowfish engine. The key is the UTF-8 bytes of the given string.
    /// </summary>
    internal class BlowfishCipher
    {
        private const int BlockSize = 8;
        private readonly byte[] _key;

        public BlowfishCipher(string key)
        {
            _key = Encoding.UTF8.GetBytes(key);
        }

        public MemoryStream EncryptData(Stream data)
        {
            return Process(data, true);
        }

        public MemoryStream DecryptData(Stream data)
        {
            return Process(data, false);
        }

        /// <summary>
        /// Reads the whole stream from its start, so the same stream can be tried with several
        /// keys; the result holds exactly the processed bytes and is positioned at its start.
        /// </summary>
        private MemoryStream Process(Stream data, bool encrypt)
        {
            var engine = new BlowfishEngine();
            engine.Init(encrypt, new KeyParameter(_key));
            data.Position = 0;
            var input = new byte[data.Length];
            data.ReadExactly(input, 0, input.Length);
            var output = new byte[input.Length];
            for (int offset = 0; offset < input.Length; offset += BlockSize)
                engine.ProcessBlock(input, offset, output, offset);
            return new MemoryStream(output, 0, output.Length, true, true);
        }
    }
}
