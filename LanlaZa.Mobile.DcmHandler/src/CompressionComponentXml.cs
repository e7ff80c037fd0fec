/*
 * Reads format metadata and unencrypted vertex data from an XML document whose root element is
 * HPS. The root's version attribute maps to a format version, and Properties/Property elements
 * become name/value pairs. The vertex bytes are found under Packed_geometry/Binary_data in a CC or
 * CA element, while a CE element, which holds encrypted data, is rejected.
 */
using System;
using System.IO;
using System.Xml;

namespace LanlaZa.Mobile.DcmHandler.Encryption
{
	internal class CompressionComponentXml
	{
		internal enum Texturetypes
		{
			GlobalTextures = 0,
			PartialTextures = 1
		}

        private const string HPSVersion10 = "1.0";
        private const string HPSVersion11 = "1.1";
        private const string HPSVersion12 = "1.2";

        /// <summary>
        /// Only the exact strings 1.0, 1.1 and 1.2 are accepted; a missing HPS root or any other
        /// version throws IOException.
        /// </summary>
        internal static HpsAndDcmFileFormatVersion ReadFormatVersion(XmlDocument document)
        {
            XmlNode rootNode = GetHpsNode(document);
            if(rootNode == null || rootNode.Attributes == null)
                throw new IOException("Invalid file, HPS section not found correctly.");
            string version = rootNode.Attributes["version"].Value;
            switch (version)
            {
                case HPSVersion10:
                    return HpsAndDcmFileFormatVersion.V10;
                case HPSVersion11:
                    return HpsAndDcmFileFormatVersion.V11;
                case HPSVersion12:
                    return HpsAndDcmFileFormatVersion.V12;
                default:
                    throw new IOException("Unsupported file format version");
            }
        }

		/// <summary>
		/// Pairs are added in document order; when a name repeats, the first value is kept and
		/// later ones are ignored.
		/// </summary>
		internal static OrderPreservingDictionary<string, string> ReadPropertiesFromXml(XmlDocument doc)
		{
			OrderPreservingDictionary<string, string> propertyDictionary = new OrderPreservingDictionary<string,string>();
			XmlNodeList properties = doc.SelectNodes("//HPS/Properties/Property");
			if (properties != null)
				foreach (XmlNode property in properties)
				{
					if (!propertyDictionary.ContainsKey(property.Attributes["name"].Value))
						propertyDictionary.Add(property.Attributes["name"].Value, property.Attributes["value"].Value);
				}
			return propertyDictionary;
		}

        /// <summary>
        /// The Vertices text is base64-decoded into a new stream, which is rewound to 0 so it is
        /// ready for reading.
        /// </summary>
        internal static MemoryStream GetUnencryptedVertexStream(XmlDocument document)
        {
            var vertexNode = GetUnencryptedVertexDataNode(document);
			byte[] bytes = Convert.FromBase64String(vertexNode.SelectSingleNode("Vertices").InnerText);
			MemoryStream vertexStream = new MemoryStream();
			vertexStream.Write(bytes, 0, bytes.Length);
			vertexStream.Position = 0;
			return vertexStream;
        }

        /// <summary>
        /// XmlAttributeCollection.Append replaces an existing attribute of the same name, so
        /// calling this twice keeps only the last value.
        /// </summary>
        internal static void AddAttribute(XmlNode node, string name, string value)
        {
            XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);
            node.Attributes.Append(attribute).Value = value;
        }

        internal static XmlNode GetUnencryptedVertexDataNode(XmlDocument document)
        {
            XmlNode rootNode = GetHpsNode(document);
            var packedGeometryBinaryDataNode = GetPackedGeometryBinaryDataNode(rootNode);
            return GetContentNode(packedGeometryBinaryDataNode);
        }

        private static XmlNode GetPackedGeometryBinaryDataNode(XmlNode rootNode)
        {
            XmlNode packedGeometryNode = rootNode.SelectSingleNode("Packed_geometry");
            return packedGeometryNode.SelectSingleNode("Binary_data");
        }

        /// <summary>
        /// CC is preferred over CA. A CE element means the data is still encrypted and throws
        /// SecurityException, and no element at all throws a general exception.
        /// </summary>
        private static XmlNode GetContentNode(XmlNode packedGeometryBinaryDataNode)
        {
            var ccNode = packedGeometryBinaryDataNode.SelectSingleNode("CC");
            if(ccNode != null)
                return ccNode;

            var caNode = packedGeometryBinaryDataNode.SelectSingleNode("CA");
            if (caNode != null)
                return caNode;

            var ceNode = packedGeometryBinaryDataNode.SelectSingleNode("CE");
            if (ceNode != null)
                throw new System.Security.SecurityException("Hps/dcm file should not be encrypted at this point");
            throw new Exception("Malformed hps/dcm file: no vertex data found");
	    }

        /// <summary>
        /// Selects from the document itself, so only a root element named HPS is found; any other
        /// root gives null.
        /// </summary>
        private static XmlNode GetHpsNode(XmlDocument document)
        {
            return document.SelectSingleNode("HPS");
        }
    }
}
