using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Schema;
using LanlaZa.Mobile.DataStructures.Algebra;
using LanlaZa.Mobile.DataStructures.ThreeD;
using LanlaZa.Mobile.DcmHandler.Encryption;

namespace LanlaZa.Mobile.DcmHandler
{
    /// <summary>
    /// Reads an HPS/DCM model file into a FacetModel. The file is XML:
    /// HPS[@version 1.0|1.1|1.2]/Packed_geometry holds Schema (CA or CC plain, CE encrypted) and
    /// Binary_data/{CA|CC|CE} with Vertices (base64 little-endian float x,y,z triples,
    /// @base64_encoded_bytes, and @check_value when encrypted) and Facets (base64 strip
    /// instructions). HPS/Splines/Spline[@name,@misc,@cyclic,@tube_radius] hold ControlPoints
    /// (base64 float triples); HPS/TextureData2 (or TextureData) holds PerVertexTextureCoord
    /// (base64 float u,v pairs, one per vertex) and TextureImages/TextureImage or
    /// AdditionalTextureImage (base64 PNG or JPEG).
    /// </summary>
    public class DcmHandler : IDcmHandler
    {
        private readonly HpsAndDcmEncryptionKeyQueryCallback _keyQuery;

        /// <summary>
        /// Without a key query an encrypted file cannot be opened.
        /// </summary>
        public DcmHandler() : this((properties, attempt) => null)
        {
        }

        public DcmHandler(HpsAndDcmEncryptionKeyQueryCallback keyQuery)
        {
            _keyQuery = keyQuery;
        }

        public Task LoadModelFromStream(FacetModel model, Stream stream)
        {
            return Task.Run(() => Load(model, stream));
        }

        /// <summary>
        /// A file that is not HPS XML of a known version throws XmlSchemaException; geometry and
        /// splines are in the model before textures are read, so a TextureLoadingException leaves
        /// a usable model.
        /// </summary>
        private void Load(FacetModel model, Stream stream)
        {
            var doc = new XmlDocument();
            try
            {
                doc.Load(stream);
                CompressionComponentXml.ReadFormatVersion(doc);
            }
            catch (Exception e) when (e is XmlException || e is IOException)
            {
                throw new XmlSchemaException("Not an HPS/DCM model file: " + e.Message, e);
            }

            if (EncryptionManager.IsEncrypted(doc))
                EncryptionManager.Decrypt(doc, _keyQuery);

            var contentNode = CompressionComponentXml.GetUnencryptedVertexDataNode(doc);
            var facetsNode = contentNode.SelectSingleNode("Facets");
            using (var vertexStream = CompressionComponentXml.GetUnencryptedVertexStream(doc))
            using (var instructionStream = new MemoryStream(facetsNode == null ? new byte[0] : Convert.FromBase64String(facetsNode.InnerText)))
            {
                new CompressionComponent().UnCompress(vertexStream, instructionStream, model);
            }

            var splineNodes = doc.SelectNodes("HPS/Splines/Spline");
            foreach (XmlNode splineNode in splineNodes)
                model.Splines.Add(ReadSpline(splineNode));

            model.NormalizeAllNormals();
            ReadTextures(model, doc.SelectSingleNode("HPS/TextureData2") ?? doc.SelectSingleNode("HPS/TextureData"));
        }

        private static Spline ReadSpline(XmlNode node)
        {
            var spline = new Spline();
            spline.Name = node.Attributes["name"]?.Value ?? string.Empty;
            spline.Misc = Convert.ToInt32(node.Attributes["misc"]?.Value ?? "0");
            spline.IsCyclic = node.Attributes["cyclic"]?.Value == "true";
            var radius = node.Attributes["tube_radius"]?.Value;
            if (radius != null)
                spline.TubeRadius = float.Parse(radius, System.Globalization.CultureInfo.InvariantCulture);

            var points = ReadFloats(node.SelectSingleNode("ControlPoints"));
            for (int i = 0; i + 2 < points.Length; i += 3)
                spline.ControlPoints.Add(new Vector3f(points[i], points[i + 1], points[i + 2]));
            return spline;
        }

        private static void ReadTextures(FacetModel model, XmlNode textureNode)
        {
            if (textureNode == null)
                return;

            var coords = ReadFloats(textureNode.SelectSingleNode("PerVertexTextureCoord"));
            if (coords.Length != 2 * model.VertexCount)
                throw new TextureLoadingException($"Expected {model.VertexCount} texture coordinates, found {coords.Length / 2}");
            foreach (var facet in model.Tris)
            {
                facet.UV0 = new Vector2f(coords[2 * facet.V0Idx], coords[2 * facet.V0Idx + 1]);
                facet.UV1 = new Vector2f(coords[2 * facet.V1Idx], coords[2 * facet.V1Idx + 1]);
                facet.UV2 = new Vector2f(coords[2 * facet.V2Idx], coords[2 * facet.V2Idx + 1]);
            }

            int id = 0;
            foreach (XmlNode imageNode in textureNode.SelectNodes("TextureImages/TextureImage|TextureImages/AdditionalTextureImage"))
            {
                var data = Convert.FromBase64String(imageNode.InnerText);
                TextureContainer.Format format;
                if (data.Length > 3 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
                    format = TextureContainer.Format.Png;
                else if (data.Length > 1 && data[0] == 0xFF && data[1] == 0xD8)
                    format = TextureContainer.Format.Jpeg;
                else
                    throw new TextureLoadingException("Texture image is neither PNG nor JPEG");
                model.AddTextureObject(new TextureContainer(data, data.Length, format, imageNode.Name, id++));
            }
        }

        private static float[] ReadFloats(XmlNode node)
        {
            if (node == null)
                return new float[0];
            var bytes = Convert.FromBase64String(node.InnerText);
            var values = new float[bytes.Length / 4];
            for (int i = 0; i < values.Length; i++)
                values[i] = BitConverter.ToSingle(bytes, 4 * i);
            return values;
        }
    }
}
