using System.Security;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using Communicate.Tests.Managers;
using LanlaZa.Mobile.DataStructures.Model;
using LanlaZa.Mobile.DataStructures.ThreeD;
using LanlaZa.Mobile.DcmHandler;
using LanlaZa.Mobile.DcmHandler.Encryption;
using LanlaZa.Mobile.Managers;
using LanlaZa.Mobile.Managers.Handlers;
using Xunit;

namespace Communicate.Tests.ThreeD;

/// <summary>
/// Model files written here in the HPS/DCM layout the reader expects, loaded into facet models.
/// </summary>
[Collection("Managers")]
public class DcmModelFileTests
{
    internal static readonly float[] Points = { 0, 0, 0, 1, 0, 0, 0, 1, 0, 1, 1, 0.5f };
    // A 1x1 PNG image.
    private static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

    // Restart makes facet (0,1,2); VertexList then adds vertex 3 against the current edge.
    internal static readonly byte[] Strip32 = { 4, 0 };
    // The same two facets through the 16-bit instructions: Restart16 0 1 2, Absolute16 3.
    private static readonly byte[] Strip16 = { 5, 0, 0, 1, 0, 2, 0, 7, 3, 0 };

    internal static string ModelXml(string schema, byte[] strip, string version = "1.1", byte[] texture = null)
    {
        string B64(float[] f) { var b = new byte[f.Length * 4]; Buffer.BlockCopy(f, 0, b, 0, b.Length); return Convert.ToBase64String(b); }
        var vertices = B64(Points);
        var uv = B64(new float[] { 0, 0, 1, 0, 0, 1, 1, 1 });
        texture ??= Png;
        return $"<HPS version=\"{version}\"><Packed_geometry><Schema>{schema}</Schema><Binary_data><{schema} version=\"1.0\">" +
               $"<Vertices base64_encoded_bytes=\"{Points.Length * 4}\">{vertices}</Vertices><Facets>{Convert.ToBase64String(strip)}</Facets></{schema}>" +
               "</Binary_data></Packed_geometry><Properties><Property name=\"KeyId\" value=\"7\"/></Properties>" +
               $"<Splines><Spline name=\"MarginLine_1\" misc=\"1\" cyclic=\"true\"><ControlPoints>{B64(new float[] { 0, 0, 1, 1, 0, 1, 0, 1, 1 })}</ControlPoints></Spline></Splines>" +
               $"<TextureData2><PerVertexTextureCoord Base64EncodedBytes=\"32\" Key=\"1\">{uv}</PerVertexTextureCoord>" +
               $"<TextureImages><TextureImage Base64EncodedBytes=\"{texture.Length}\">{Convert.ToBase64String(texture)}</TextureImage></TextureImages></TextureData2></HPS>";
    }

    internal static FacetModel Load(string xml, IDcmHandler handler = null)
    {
        var model = new FacetModel(0, 0);
        (handler ?? new DcmHandler()).LoadModelFromStream(model, new MemoryStream(Encoding.UTF8.GetBytes(xml))).GetAwaiter().GetResult();
        return model;
    }

    private static void AssertWrittenModel(FacetModel model)
    {
        Assert.Equal(Points, model.Verts.SelectMany(v => new[] { v.X, v.Y, v.Z }));
        Assert.Equal(new[] { (0, 1, 2), (3, 1, 0) }, model.Tris.Select(f => (f.V0Idx, f.V1Idx, f.V2Idx)));
        var n = model.Normals[0];
        Assert.Equal(1f, MathF.Sqrt(n.X * n.X + n.Y * n.Y + n.Z * n.Z), 5);
        Assert.Equal(1f, model.Normals[2].Z, 5);
        var spline = Assert.Single(model.Splines);
        Assert.Equal(("MarginLine_1", 1, true, 3), (spline.Name, spline.Misc, spline.IsCyclic, spline.Count()));
        Assert.Equal(1f, spline.ControlPoints[1].X);
        Assert.Equal(TextureContainer.Format.Png, Assert.Single(model.TextureObjects).StreamFormat);
        Assert.Equal((1f, 1f), (model.Tris[1].UV0.X, model.Tris[1].UV0.Y));
    }

    [Fact]
    public void CaseModelFileLoadsThroughTheLoaderWithItsMarginLine()
    {
        using var app = new AppData();
        var download = Path.Combine(app.Dir, "download.tmp");
        File.WriteAllText(download, ModelXml("CA", Strip32));
        // The server's "UpperJaw" type converts to JawModel, the jaw whose margin lines are drawn.
        var info = new ModelInfo("jaw-1", new ModelResource("jaw-1.dcm", "/models/jaw-1", "AB"),
            new RenderInfo(MaterialShaderType.TexturedSmooth, 1f), ModelType.JawModel, ModelAffiliation.Upper);
        CaseManager.Instance.AddResource("case-1", download, info).Wait();

        var models = new DcmLoader(new DcmHandler()).LoadFacetModelsFromDisk(new[] { info }, "case-1", true, _ => { }, CancellationToken.None).Result;
        AssertWrittenModel(models.Single(m => m.ModelId == "jaw-1").FacetModel);
        // One tube of 32 slices per segment of the three-point line, closing segment included.
        var marginLine = models.Single(m => m.ModelId == "margin_line");
        Assert.Equal((ModelType.MarginLine, 3 * 32 * 2), (marginLine.ModelType, marginLine.FacetModel.FacetCount));
    }

    [Fact]
    public void EncryptedFileLoadsWithTheKeyTheCallbackFinds()
    {
        var doc = new XmlDocument();
        doc.LoadXml(ModelXml("CA", Strip16));
        EncryptionManager.Encrypt(doc, "case-key-2024");
        Assert.True(EncryptionManager.IsEncrypted(doc));
        Assert.Null(doc.SelectSingleNode("//CA"));

        var asked = new List<int>();
        var handler = new DcmHandler((properties, attempt) =>
        {
            asked.Add(attempt);
            Assert.Equal("7", properties["KeyId"]);
            return attempt switch { 0 => "wrong-key-000", 1 => "case-key-2024", _ => null };
        });
        AssertWrittenModel(Load(doc.OuterXml, handler));
        Assert.Equal(new[] { 0, 1 }, asked);

        Assert.Throws<SecurityException>(() => Load(doc.OuterXml));
    }

    [Fact]
    public void FileOfUnknownVersionOrBadTextureIsRefused()
    {
        Assert.Throws<XmlSchemaException>(() => Load(ModelXml("CC", Strip32, version: "2.0")));

        var model = new FacetModel(0, 0);
        var handler = new DcmHandler();
        var load = handler.LoadModelFromStream(model, new MemoryStream(Encoding.UTF8.GetBytes(ModelXml("CC", Strip32, texture: new byte[] { 1, 2, 3 }))));
        Assert.Throws<TextureLoadingException>(() => load.GetAwaiter().GetResult());
        Assert.Equal(2, model.FacetCount);
    }
}
