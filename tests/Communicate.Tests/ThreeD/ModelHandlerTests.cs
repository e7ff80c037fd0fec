/*
 * Tests ModelHandler, which shows loaded dental models by stage, sets and resets their opacity and
 * fits the camera to what is shown, and tests how a RenderModel blends between two placements.
 * Each handler test builds a fresh handler over two models: a jaw placed in stages 0 and 5, and a
 * crown placed only in stage 5. Changing the stage or InspectionMode changes which models count as
 * shown, so the camera is refitted before any point is projected.
 */
using LanlaZa.Mobile.DataStructures.Algebra;
using LanlaZa.Mobile.DataStructures.Model;
using LanlaZa.Mobile.ThreeD.Handlers;
using LanlaZa.Mobile.ThreeD.Models;
using LanlaZa.Mobile.ThreeD.ThreeDHandlers;
using Silk.NET.Maths;
using Silk.NET.OpenGLES;
using Xunit;

namespace Communicate.Tests.ThreeD;

/// <summary>
/// Loaded model files staged, faded and framed by the 3D part (drawing goes to the GL stand-in).
/// </summary>
public class ModelHandlerTests
{
    // A quarter turn about z, then 10 along x.
    private static readonly MatrixAffine4x4f Turned = new(new Matrix3x3f(new Vector3f(0, 0, 1), Math.PI / 2), new Vector3f(10, 0, 0));

    /// <summary>
    /// Every model uses the same geometry from the test DCM file; only the id, opacity and stage
    /// placements differ.
    /// </summary>
    private static DentalModel Dental(string id, float opacity, Dictionary<uint, MatrixAffine4x4f> stages) =>
        new(id, DcmModelFileTests.Load(DcmModelFileTests.ModelXml("CA", DcmModelFileTests.Strip32)), ModelAffiliation.Upper,
            new RenderInfo(MaterialShaderType.TexturedSmooth, opacity), ModelType.Jaw, stages);

    // The jaw is in stages 0 and 5, the crown only in stage 5.
    private static ModelHandler Handler()
    {
        var handler = new ModelHandler();
        handler.GPUSetup(GL.GetApi(null), new HashSet<DentalModel>
        {
            Dental("jaw", 1f, new() { [0] = MatrixAffine4x4f.Identity, [5] = Turned }),
            Dental("crown", 0.5f, new() { [5] = Turned })
        });
        return handler;
    }

    [Fact]
    public void OpacityChangesOnlyShownModelsAndResetsToTheirOwn()
    {
        var handler = Handler();
        // The jaw is shown, so this returns true; an id with no model returns false.
        Assert.True(handler.SetOpacity("jaw", 0.3f));
        Assert.False(handler.SetOpacity("unknown", 1f));
        Assert.Equal(0.3f, handler.CurrentOpacity("jaw"));
        // Each model's opacity comes back from its own RenderInfo, so the jaw returns to 1 and the
        // unchanged crown stays at 0.5.
        handler.ResetOpacities();
        Assert.Equal((1f, 0.5f), (handler.CurrentOpacity("jaw"), handler.CurrentOpacity("crown")));

        // Toggle shows the first stage, which has only the jaw.
        handler.InspectionMode = ModelInspectionMode.Toggle;
        Assert.Equal(new HashSet<string> { "jaw" }, handler.ModelIDs);
        // The crown has no placement in stage 0, so the change is refused and its opacity stays
        // 0.5.
        Assert.False(handler.SetOpacity("crown", 1f));
        Assert.Equal(0.5f, handler.CurrentOpacity("crown"));
    }

    [Fact]
    public void LastStageIsTheHighestAndTheCameraFitsItsPlacedModels()
    {
        var handler = Handler();
        Assert.Equal(0, handler.ActiveStage);
        // Stage 5 is the highest key in either model's stage map.
        handler.RenderLastStage();
        Assert.Equal(5, handler.ActiveStage);
        // The first render after the stage change returns true, and a second call right after it
        // returns false.
        Assert.True(handler.Renderer.Render());
        Assert.False(handler.Renderer.Render());

        handler.FitCamera(800, 600, 1f, true);
        var camera = ((Renderer)handler.Renderer).Camera;
        var viewProjection = camera.View * camera.Projection;
        (float X, float Y) Screen(Vector3f v)
        {
            // Silk.NET multiplies row vectors, so View applies before Projection; dividing by W
            // gives device coordinates, where the visible area is -1 to 1 on each axis.
            var clip = Vector4D.Transform(new Vector4D<float>(v.X, v.Y, v.Z, 1), viewProjection);
            return (clip.X / clip.W, clip.Y / clip.W);
        }

        // Every three coordinates form one vertex, placed by the stage 5 transform.
        var placed = DcmModelFileTests.Points.Chunk(3).Select(p => Turned.TransformAffine(new Vector3f(p[0], p[1], p[2]))).ToList();
        Assert.All(placed, v => Assert.True(Math.Abs(Screen(v).X) < 1 && Math.Abs(Screen(v).Y) < 1));
        var centre = Screen(new Vector3f(9.5f, 0.5f, 0.25f));
        Assert.Equal((0f, 0f), (MathF.Round(centre.X, 3), MathF.Round(centre.Y, 3)));

        // Toggling shows the first stage with the jaw back where it places it: the camera then
        // fits the jaw unmoved beside the crown turned into place.
        handler.InspectionMode = ModelInspectionMode.Toggle;
        handler.Render(0);
        handler.FitCamera(800, 600, 1f, true);
        viewProjection = camera.View * camera.Projection;
        centre = Screen(new Vector3f(5f, 0.5f, 0.25f));
        Assert.Equal((0f, 0f), (MathF.Round(centre.X, 3), MathF.Round(centre.Y, 3)));
    }

    [Fact]
    public void StagesOfOneNumberOrderByModelIdEitherWayRound()
    {
        var crown = new ModelStage(5, "crown", ModelType.Jaw, ModelAffiliation.Upper, Turned);
        var jaw = new ModelStage(5, "jaw", ModelType.Jaw, ModelAffiliation.Upper, Turned);

        // Both stages are number 5, so the ids decide: "crown" sorts before "jaw", and swapping
        // the arguments flips the sign.
        Assert.True(crown.Compare(crown, jaw) < 0);
        Assert.True(crown.Compare(jaw, crown) > 0);
    }

    [Fact]
    public void FadeMovesAndTurnsAModelPartWay()
    {
        var model = new RenderModel(GL.GetApi(null));
        model.SetupRenderModel(Dental("jaw", 1f, null));
        Vector3D<float> Moved(float blend)
        {
            model.SetInterpolatedModelProjection(MatrixAffine4x4f.Identity, Turned, blend);
            return Vector3D.Transform(new Vector3D<float>(1, 0, 0), model.ModelProjection);
        }

        Assert.Equal(new Vector3D<float>(1, 0, 0), Moved(0));
        var end = Moved(1);
        // At blend 1, the quarter turn takes (1,0,0) to (0,1,0) and the shift adds 10 along x,
        // giving (10,1,0).
        Assert.Equal(10f, end.X, 3);
        Assert.Equal(1f, end.Y, 3);
        var half = Moved(0.5f);
        // Halfway, the shift is blended to 5 and the turn to an eighth turn, so the point lands at
        // (5 + cos 45°, sin 45°); blending the matrix entries directly would give (5.5, 0.5).
        Assert.Equal(5 + MathF.Sqrt(0.5f), half.X, 3);
        Assert.Equal(MathF.Sqrt(0.5f), half.Y, 3);
    }
}
