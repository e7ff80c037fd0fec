/*
 * Checks that attachment bytes match an expected hash before they are handed on. CalculateHash
 * computes a SHA-1 digest over the whole stream and renders it as hex without separators. Validate
 * compares that digest with the expected value and throws when they differ.
 */
namespace LanlaZa.Mobile.Managers
{
    using System;
    using System.IO;
    using System.Security.Cryptography;

    public static class AttachmentValidator
    {
        internal static void Validate(string attachmentHash, MemoryStream attachmentData)
        {
            // The stream is rewound after hashing, so the caller can read the attachment from its
            // start without seeking again.
            var dataHash = CalculateHash(attachmentData);
            // The comparison ignores case, so a lowercase expected hash still matches. A null from
            // CalculateHash never equals a string, so an unreadable stream fails validation.
            if (!attachmentHash.Equals(dataHash, StringComparison.OrdinalIgnoreCase))
            {
                throw new Exception("We're sorry, but it appears a file you are trying to access has been modified unexpectedly while being transferred. In our commitment to ensure data integrity, the file has not been delivered. Please contact 3Shape customer support.");
            }
        }

        public static string CalculateHash(Stream stream)
        {
            if (!stream.CanRead)
            {
                return null;
            }

            using (var sha1 = SHA1.Create())
            {
                // Rewinding first makes the digest cover the whole stream, whatever position the
                // caller left it at.
                stream.Seek(0, SeekOrigin.Begin);
                byte[] dataHash = sha1.ComputeHash(stream);
                stream.Seek(0, SeekOrigin.Begin);
                // BitConverter yields pairs like "0A-1B"; removing the dashes gives "0A1B", so a
                // SHA-1 digest becomes 40 uppercase hex characters.
                return BitConverter.ToString(dataHash).Replace("-", "");
            }
        }
    }
}
