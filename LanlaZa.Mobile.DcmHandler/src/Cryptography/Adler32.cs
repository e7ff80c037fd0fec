using System.IO;

namespace LanlaZa.Security.Cryptography
{
    /// <summary>
    /// Adler-32 checksum of a stream, read from its current position to the end.
    /// </summary>
    internal class Adler32
    {
        private const uint Modulus = 65521;

        public uint CheckValue { get; private set; } = 1;

        public void Calc(Stream stream)
        {
            uint a = 1, b = 0;
            int value;
            while ((value = stream.ReadByte()) != -1)
            {
                a = (a + (uint)value) % Modulus;
                b = (b + a) % Modulus;
            }
            CheckValue = (b << 16) | a;
        }
    }
}
