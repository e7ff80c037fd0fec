/*
 * Encrypts and decrypts, in place, the base64 binary payloads of an HPS XML document. Encrypt sets
 * Schema to CE and moves the vertex data from its CA element into a new CE element. It stores an
 * Adler32 check value on Vertices and encrypts every payload with BlowfishCipher after
 * zero-padding it to a multiple of 8 bytes. Decrypt sets Schema to CA, moves the data back into a
 * CA element and asks a callback for keys until one decrypts the vertices with a matching check
 * value. That key then decrypts the other payloads, each cut back to the size stored in an
 * attribute, so the vertices must always be handled first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Security;
using LanlaZa.Security.Cryptography;

namespace LanlaZa.Mobile.DcmHandler.Encryption
{
    internal static class EncryptionManager
    {
        private const string BinaryContentsNodeName = "BinaryContents";

        #region Public Methods

        /// <summary>
        /// True only when the Schema text is exactly CE; a missing Schema throws rather than
        /// returning false.
        /// </summary>
        internal static bool IsEncrypted(XmlDocument doc)
        {
            XmlNode schemaNode = doc.SelectSingleNode("//HPS/Packed_geometry/Schema");
            if (schemaNode == null)
            {
                throw new Exception("DCM file does not contain Schema");
            }
            return schemaNode.InnerXml == "CE";
        }

        /// <summary>
        /// Keys shorter than 8 characters are refused before anything changes. Decryption later
        /// needs the base64_encoded_bytes, Base64EncodedBytes and size attributes, which are not
        /// written here, so they must already be on the nodes.
        /// </summary>
        internal static void Encrypt(XmlDocument doc, string encryptionKey)
        {
            if(encryptionKey == null)
                throw new SecurityException("Encryption key is null");
            if (encryptionKey.Length < 8)
            {
                throw new SecurityException("Key must be at least 8 characters long.");
            }
            UpdateSchema(doc, "CE");
            EncryptVertexData(doc, encryptionKey);
            EncryptBinaryNodes(doc, encryptionKey);
            EncryptTextureCoords(doc, encryptionKey);
            EncryptAdditionalGlobalTextureImages(doc, encryptionKey);
            EncryptPartialTextureImages(doc, encryptionKey);
            EncryptVertexColors(doc, encryptionKey);
        }

        /// <summary>
        /// Properties are read before the document is touched and are passed to the key callback.
        /// The Schema change and the node move happen before any key is tried, so a failed
        /// decryption leaves the document already altered.
        /// </summary>
        internal static void Decrypt(XmlDocument doc, HpsAndDcmEncryptionKeyQueryCallback keyQuery)
        {
            if(doc == null)
                throw new ArgumentNullException("doc");
            if(keyQuery == null)
                throw new ArgumentNullException("keyQuery");

            OrderPreservingDictionary<string,string> fileProperties = 
                CompressionComponentXml.ReadPropertiesFromXml(doc);

            UpdateSchema(doc, "CA");
            string password = DecryptVertices(doc, keyQuery, fileProperties.ReadOnlyUnordered);
            DecryptTextureCoords(doc, password);
            DecryptAdditionalGlobalTextureImages(doc, password);
            DecryptPartialTextureImages(doc, password);
            DecryptVertexColors(doc, password);
            DecryptBinaryNodes(doc, password);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Reverses the characters and XORs each one with 123: "abc" becomes "cba", and 'c' (99)
        /// turns into character 24. Applying it twice gives back the original key.
        /// </summary>
        private static string GetScrambledKey(string originalKey)
        {
            return new string(originalKey.Reverse().Select(ch => (char)(ch ^ 123)).ToArray());
        }

        /// <summary>
        /// Only the presence of a Key attribute counts; its value is never read.
        /// </summary>
        private static bool ShouldScrambleKey(XmlNode node)
        {
            XmlAttribute keyAttribute = node.Attributes["Key"];
            return keyAttribute != null;
        }

        private static void UpdateSchema(XmlNode doc, string schema)
        {
            XmlNode schemaNode = doc.SelectSingleNode("//HPS/Packed_geometry/Schema");
            if(schemaNode == null)
                throw new Exception("No schema found in DCM");

            schemaNode.InnerText = schema;
        }

        /// <summary>
        /// A path starting with // searches the whole document, so the first CA element anywhere is
        /// taken. RemoveChild needs that element to be a direct child of binaryDataNode.
        /// </summary>
        private static XmlNode ReplaceCANodeWithCENode(XmlNode binaryDataNode)
        {
            // No internal CE or internal CC should exist at this point.
            XmlNode caNode = binaryDataNode.SelectSingleNode("//CA");
            // The new CE element is appended as the last child of binaryDataNode.
            XmlNode ceNode = AddNodeWithAttribute(binaryDataNode, "CE", "version", "1.0");
            // transfer contents
            while (caNode.FirstChild != null)
            {
                // AppendChild detaches the node from the CA element, so FirstChild advances and
                // the loop ends when CA is empty.
                ceNode.AppendChild(caNode.FirstChild);
            }
            // The empty original node is removed
            binaryDataNode.RemoveChild(caNode);
            return ceNode;
        }

        private static string ComputeAdler32(byte[] bytes)
        {
            Adler32 slowChecksumCalculator = new Adler32();
            using (MemoryStream stream = new MemoryStream(bytes))
                slowChecksumCalculator.Calc(stream);
            // Stored as decimal text; DecryptVertices parses it back with Convert.ToUInt32.
            return Convert.ToString(slowChecksumCalculator.CheckValue);
        }

        private static void Pad(Stream stream)
        {
            const int BlockSize = 8;
            long bytesToEncrypt = stream.Length;
            // Masking with 7 gives the length modulo 8. For 13 bytes that is 5, so 3 zero bytes
            // are added to reach 16; a length of 16 or 0 gives 8 extra, which equals BlockSize, so
            // nothing is added.
            long bytesModBlockSize = bytesToEncrypt & 7;
            var bytesExtra = (int) (BlockSize - bytesModBlockSize);
            if (bytesExtra != BlockSize)
            {
                byte[] zerobytes = new byte[bytesExtra];
                stream.Position = stream.Length;
                stream.Write(zerobytes, 0, bytesExtra);
            }
            // Rewound so the cipher reads from the first byte.
            stream.Position = 0;
        }

        private static byte[] PadAndEncrypt(byte[] bytes, string password, bool scrambled)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                stream.Write(bytes, 0, bytes.Length);
                Pad(stream);
                BlowfishCipher cipher = new BlowfishCipher(scrambled ? GetScrambledKey(password) : password);
                MemoryStream encrypted = cipher.EncryptData(stream);
                return encrypted.GetBuffer();
            }
        }

        /// <summary>
        /// Throws FormatException when the text is not valid base64.
        /// </summary>
        private static string PadAndEncrypt(string str, string password, bool scrambled)
        {
            byte[] inbytes = Convert.FromBase64String(str);
            var outbytes = PadAndEncrypt(inbytes, password, scrambled);
            return Convert.ToBase64String(outbytes);
        }

        private static void EncryptCENode(XmlNode ceNode, string encryptionKey)
        {
            var vertexsNode = ceNode.SelectSingleNode("//Vertices");
            byte[] input_data = Convert.FromBase64String(vertexsNode.InnerText);

            // The check value covers the unpadded plaintext, so it matches again once decryption
            // cuts the data back to its original length.
            string checkValueStr = ComputeAdler32(input_data);
            CompressionComponentXml.AddAttribute(vertexsNode, "check_value", checkValueStr);

            // Vertex data is always encrypted with the unscrambled key, which lets the key found
            // from the vertices be returned as is.
            byte[] encrypted_bytes = PadAndEncrypt(input_data, encryptionKey, false);
            string encrypted_string = Convert.ToBase64String(encrypted_bytes, 0, encrypted_bytes.Length);
            vertexsNode.InnerText = encrypted_string;
        }

        private static void EncryptVertexData(XmlNode doc, string password)
        {
            var binaryDataNode = doc.SelectSingleNode("//HPS/Packed_geometry/Binary_data");
            XmlNode ceNode = ReplaceCANodeWithCENode(binaryDataNode);
            EncryptCENode(ceNode, password);
        }

        /// <summary>
        /// Only the first BinaryContents child element is encrypted; nodes without one are left as
        /// they are.
        /// </summary>
        private static void EncryptBinaryNode(XmlNode binNode, string encryptionKey)
        {
            XmlElement contentsNode = binNode[BinaryContentsNodeName];
            if (contentsNode != null)
            {
                bool scrambleKey = ShouldScrambleKey(contentsNode);
                contentsNode.InnerText = PadAndEncrypt(contentsNode.InnerText, encryptionKey, scrambleKey);
            }
        }

        private static void EncryptBinaryNodes(XmlNode doc, string password)
        {
            var objectsNode = doc.SelectSingleNode("//HPS/Objects");
            if(objectsNode == null)
                return;

            // The child list is copied before the loop, so changes to the nodes cannot affect the
            // iteration.
            var binNodes = objectsNode.SelectNodes("*").Cast<XmlNode>().ToList();
            foreach(var binNode in binNodes)
                EncryptBinaryNode(binNode, password);
        }

        private static void EncryptTextureCoords(XmlNode doc, string password)
        {
            // Global coordinates come only from TextureData2, and each node uses the scrambled key
            // when it has a Key attribute.
            var textureCoordNode = doc.SelectSingleNode("//HPS/TextureData2/PerVertexTextureCoord");
            if (textureCoordNode != null)
            {
                textureCoordNode.InnerText = PadAndEncrypt(textureCoordNode.InnerText, password, ShouldScrambleKey(textureCoordNode));
            }
            var partialTextureCoordNodes = doc.SelectNodes("//HPS/PartialTextureData/PerVertexTextureCoord");
            if (partialTextureCoordNodes != null)
                foreach (XmlNode node in partialTextureCoordNodes)
                {
                    node.InnerText = PadAndEncrypt(node.InnerText, password, ShouldScrambleKey(node));
                }
        }

        private static void EncryptAdditionalGlobalTextureImages(XmlNode doc, string password)
        {
            // TextureData is used only when TextureData2 yields no images, so exactly one set is
            // encrypted, never both; the decrypting side makes the same choice.
            var additionalImageNodes = doc.SelectNodes("//HPS/TextureData2/TextureImages/AdditionalTextureImage");
            if (additionalImageNodes == null || additionalImageNodes.Count == 0)
                additionalImageNodes = doc.SelectNodes("//HPS/TextureData/TextureImages/AdditionalTextureImage");
            if (additionalImageNodes != null)
                foreach (XmlNode node in additionalImageNodes)
                {
                    node.InnerText = PadAndEncrypt(node.InnerText, password, false);
                }
        }

        private static void EncryptPartialTextureImages(XmlNode doc, string password)
        {
            var partialTextureNodes = doc.SelectNodes("//HPS/PartialTextureData/TextureImages/TextureImage");
            if (partialTextureNodes != null)
                foreach (XmlNode node in partialTextureNodes)
                {
                    node.InnerText = PadAndEncrypt(node.InnerText, password, false);
                }
        }

        private static void EncryptVertexColors(XmlNode doc, string password)
        {
            var vertexColorNodes = doc.SelectNodes("//HPS/VertexColorSets/VertexColorSet");
            if (vertexColorNodes != null)
                foreach (XmlNode node in vertexColorNodes)
                {
                    node.InnerText = PadAndEncrypt(node.InnerText, password, false);
                }
        }

        private static XmlNode ReplaceCENodeWithCANode(XmlNode binaryDataNode)
        {
            // No internal CE or internal CC should exist at this point.
            XmlNode ceNode = binaryDataNode.SelectSingleNode("//CE");
            // Does the reverse of ReplaceCANodeWithCENode, with the same whole-document // search.
            XmlNode caNode = AddNodeWithAttribute(binaryDataNode, "CA", "version", "1.0");
            while (ceNode.FirstChild != null)
            {
                caNode.AppendChild(ceNode.FirstChild);
            }
            binaryDataNode.RemoveChild(ceNode);
            return caNode;
        }

        private static MemoryStream DecryptVertexStream(Stream encryptedVertexStream, string password,
                                                        long actual_length, uint check_value)
        {
            var cipher = new BlowfishCipher(password);
            MemoryStream decryptedStream = cipher.DecryptData(encryptedVertexStream);
            // Drops the padding by cutting the stream to the length saved before encryption.
            decryptedStream.SetLength(actual_length);

            // and calculte new check value
            var checkValueCalculator = new Adler32();
            // A wrong key produces data whose check value differs, and returning null tells the
            // caller to try the next key.
            checkValueCalculator.Calc(decryptedStream);
            // Check here if the attempt was successful
            if (checkValueCalculator.CheckValue != check_value)
                return null;
            // Rewound so callers read the vertices from the start.
            decryptedStream.Seek(0, SeekOrigin.Begin);
            return decryptedStream;
        }

        private static string DecryptVertices(XmlNode doc, HpsAndDcmEncryptionKeyQueryCallback keyQuery, IReadOnlyDictionary<string, string> fileProperties)
        {
            var binaryDataNode = doc.SelectSingleNode("//HPS/Packed_geometry/Binary_data");

            XmlNode caNode = ReplaceCENodeWithCANode(binaryDataNode);
            // Now the stream is in a CA node.
            XmlNode verticesNode = caNode.SelectSingleNode("//Vertices");

            // Original byte count of the vertex data, used to strip the padding.
            long actual_length = Convert.ToInt64(verticesNode.Attributes["base64_encoded_bytes"].Value);

            var attribute = (XmlAttribute)verticesNode.SelectSingleNode("@check_value");
            // The check value is taken off the node before decryption, so the decrypted document
            // no longer carries it.
            verticesNode.Attributes.Remove(attribute);

            var check_value = Convert.ToUInt32(attribute.Value);
            return FindPasswordAndDecryptVertexStream(keyQuery, fileProperties, actual_length, check_value, verticesNode);
        }

        /// <summary>
        /// Calls the callback with attempt numbers 0, 1, 2 and so on, until a key passes the check
        /// or the callback returns null, which throws SecurityException. With a wrong key at
        /// attempt 0 and the right one at attempt 1, two decryptions run, and the key from attempt
        /// 1 is returned and used for all other payloads.
        /// </summary>
        private static string FindPasswordAndDecryptVertexStream(HpsAndDcmEncryptionKeyQueryCallback keyQuery, IReadOnlyDictionary<string, string> fileProperties,
            long actualLength, uint checkValue, XmlNode vertexNode)
        {
            var vertexDataMemoryStream = new MemoryStream(Convert.FromBase64String(vertexNode.InnerText));
            int attemptCount = 0;
            while (true)
            {
                var realPassword = keyQuery(fileProperties, attemptCount);
                if (realPassword == null)
                    break; // Give up, this is a fatal error
                var decryptedVertexStream = DecryptVertexStream(vertexDataMemoryStream, realPassword, actualLength, checkValue);
                if (decryptedVertexStream != null)
                {
                    // On success the Vertices text is replaced with the decrypted bytes in base64.
                    vertexNode.InnerText = Convert.ToBase64String(decryptedVertexStream.ToArray());
                    return realPassword;
                }
                attemptCount++;
            }
            throw new SecurityException("Invalid encryption key.");
        }

        private static void DecryptTextureCoords(XmlNode doc, string password)
        {
            var textureCoordNode = doc.SelectSingleNode("//HPS/TextureData2/PerVertexTextureCoord");
            // A missing TextureData2 coordinate node is allowed, because null nodes are skipped.
            DecryptAndUnpadBase64Node(textureCoordNode, password);

            var partialTextureCoordNodes = doc.SelectNodes("//HPS/PartialTextureData/PerVertexTextureCoord");
            if (partialTextureCoordNodes != null)
                foreach (XmlNode node in partialTextureCoordNodes)
                    DecryptAndUnpadBase64Node(node, password);
        }

        private static void DecryptAdditionalGlobalTextureImages(XmlNode doc, string password)
        {
            var additionalImageNodes = doc.SelectNodes("//HPS/TextureData2/TextureImages/AdditionalTextureImage");
            if (additionalImageNodes == null || additionalImageNodes.Count == 0)
                additionalImageNodes = doc.SelectNodes("//HPS/TextureData/TextureImages/AdditionalTextureImage");
            if (additionalImageNodes != null)
                foreach (XmlNode node in additionalImageNodes)
                    DecryptAndUnpadBase64Node(node, password);
        }

        private static void DecryptPartialTextureImages(XmlNode doc, string password)
        {
            var partialTextureNodes = doc.SelectNodes("//HPS/PartialTextureData/TextureImages/TextureImage");
            if (partialTextureNodes != null)
                foreach (XmlNode node in partialTextureNodes)
                    DecryptAndUnpadBase64Node(node, password);
        }

        private static void DecryptVertexColors(XmlNode doc, string password)
        {
            var vertexColorNodes = doc.SelectNodes("//HPS/VertexColorSets/VertexColorSet");
            if (vertexColorNodes != null)
                foreach (XmlNode node in vertexColorNodes) 
                    DecryptAndUnpadBase64Node(node, password);
        }

        private static void DecryptAndUnpadBase64Node(XmlNode node, string password)
        {
            // Texture, image and colour nodes store their unpadded size in Base64EncodedBytes;
            // binary contents use size instead.
            DecryptAndUnpadBase64Node(node, password, "Base64EncodedBytes");
        }

        private static void DecryptAndUnpadBase64Node(XmlNode node, string password, string sizeAttributeName)
        {
            if (node == null)
                return;

            string encryptedString = node.InnerText;

            // The Key attribute is checked the same way as on encryption, so the same key variant
            // is used.
            bool scrambleKey = ShouldScrambleKey(node);
            // Read before decrypting, so a node without its size attribute fails with
            // DcmEncryptionException before any work is done.
            long sizeBeforePadding = GetSizeBeforePadding(node, sizeAttributeName);
            MemoryStream decryptedStream = DecryptBase64String(encryptedString, password, scrambleKey);

            node.InnerText = UnpadAndBase64Encode(decryptedStream, sizeBeforePadding);
        }

        private static long GetSizeBeforePadding(XmlNode node, string sizeAttributeName)
        {
            var sizeAttribute = node.Attributes[sizeAttributeName];
            if (sizeAttribute != null && sizeAttribute.Value != null)
                return Convert.ToInt64(sizeAttribute.Value);
            throw new DcmEncryptionException("DCM contains object with binary contents but no size information");
        }

        private static MemoryStream DecryptBase64String(string innerText, string password, bool scrambleKey)
        {
            MemoryStream encryptedStream = new MemoryStream(Convert.FromBase64String(innerText));
            string key = scrambleKey ? GetScrambledKey(password) : password;
            var cipher = new BlowfishCipher(key);
            return cipher.DecryptData(encryptedStream);
        }

        private static string UnpadAndBase64Encode(MemoryStream decryptedStream, long sizeBeforePadding)
        {
            // Cuts off the zero padding: a 13-byte payload padded to 16 is trimmed back to 13.
            decryptedStream.SetLength(sizeBeforePadding);
            return Convert.ToBase64String(decryptedStream.ToArray());
        }

        private static void DecryptBinaryNodes(XmlNode doc, string password)
        {
            var objectsNode = doc.SelectSingleNode("//HPS/Objects");
            if(objectsNode == null)
                return;

            var binNodes = objectsNode.SelectNodes("*").Cast<XmlNode>().ToList();
            foreach(var binNode in binNodes)
            {
                // Matches EncryptBinaryNode: only the BinaryContents child is decrypted, and its
                // size is read from the size attribute.
                XmlElement contentsNode = binNode[BinaryContentsNodeName];
                if(contentsNode != null)
                     DecryptAndUnpadBase64Node(contentsNode, password, "size");
            }
        }

        private static XmlNode AddNodeWithAttribute(XmlNode parent, string name, string attributeName, string attributeValue)
        {
            // The new element is appended as the last child, and the appended node is returned.
            XmlNode appendNode = parent.AppendChild(parent.OwnerDocument.CreateElement(name));
            appendNode.Attributes.Append(parent.OwnerDocument.CreateAttribute(attributeName)).Value = attributeValue;
            return appendNode;
        }

        #endregion
    }
}
