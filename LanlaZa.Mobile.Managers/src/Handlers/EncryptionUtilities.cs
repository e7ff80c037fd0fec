/*
 * Turns a string into a 32-byte key by copying its UTF-8 bytes into a zeroed array, truncating or
 * padding as needed.
 */
using System;
using System.Text;

namespace LanlaZa.Mobile.Managers.Handlers
{
    public static class EncryptionUtilities
    {
        /// <summary>
        /// Example: "abc" gives its 3 bytes followed by 29 zero bytes. Input longer than 32 bytes
        /// is cut at byte 32, even mid-character.
        /// </summary>
        public static byte[] Calculate64bitDESKeyFromString(string inputString)
        {
            var byteArray = Encoding.UTF8.GetBytes(inputString);

            var length = Math.Min(32, byteArray.Length);

            var key = new byte[32]
            {
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                0x00, 0x00
            };

            Buffer.BlockCopy(byteArray, 0, key, 0, length);

            return key;
        }
    }
}
