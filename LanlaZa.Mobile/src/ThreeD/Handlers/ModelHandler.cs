/*
 * Holds the loaded models by id, each model's per-stage transformation, and the gingiva model id
 * for each stage and affiliation, and feeds projected models to the renderer. GPUSetup gives the
 * GL object to the renderer, builds one render model per dental model, and registers its stages.
 * It then marks the handler ready and draws the first stage. Render, FadeBetweenStages and the
 * opacity setters all change the same shared RenderModel instances in place, and DidUpdate tells
 * listeners after a change. A model must be in _models before any of its stages are added, because
 * AddOrUpdateStage rejects unknown ids.
 */
using LanlaZa.Mobile.ThreeD.Models;
using LanlaZa.Mobile.DataStructures.Algebra;
using Silk.NET.OpenGLES;
using BoundingVolume = LanlaZa.Mobile.ThreeD.Models.BoundingVolume;
using LanlaZa.Mobile.DataStructures.Model;
using LanlaZa.Mobile.ThreeD.ThreeDHandlers;

namespace LanlaZa.Mobile.ThreeD.Handlers;

/// <summary>
/// Model handler owns the collection of Model/RenderModels to be rendered.
///
/// GPUSetup requires a GL object and a set of DentalModels that can be rendered.
/// Render() takes a stage number and trigger this change.
///
/// GPUSetup and Render require the availability of a valid, and setup, GL object
/// </summary>
public class ModelHandler
{
    /// <summary>
    /// Keyed by model id; GPUSetup rejects an id that is already present.
    /// </summary>
    private readonly Dictionary<string, LanlaZa.Mobile.ThreeD.Models.Model> _models = new();
    private readonly TreatmentStages _treatmentStages = new();
    /// <summary>
    /// If several gingiva models share a stage and affiliation, the one registered last wins.
    /// </summary>
    private readonly Dictionary<(uint StageNumber, ModelAffiliation Affiliation), string> _gingivaIDForStage = new();
    private readonly Renderer _renderer = new Renderer();
    /// <summary>
    /// Only GPUSetup and Clear take this lock; the other members read and write the collections
    /// without it.
    /// </summary>
    private readonly object _lock = new();
    private ModelInspectionMode _inspectionMode;

    public bool IsReady { get; private set; }

    /// <summary>
    /// -1 means no stage is marked active; RenderModels and the Toggle mode setter assign a real
    /// stage number.
    /// </summary>
    public int ActiveStage { get; private set; } = -1;

    /// <summary>
    /// Enumerable.First throws when no stage is registered, so this must not be read before
    /// GPUSetup has added at least one model.
    /// </summary>
    public uint FirstStage =>_treatmentStages.Keys.First();

    public uint LastStage =>_treatmentStages.Keys.Last();

    /// <summary>
    /// A new sorted set is built on each read, so FirstStage and LastStage are the smallest and
    /// largest stage numbers.
    /// </summary>
    public SortedSet<uint> AvailableStages => _treatmentStages.Keys;

    public ModelInspectionMode InspectionMode
    {
        get => _inspectionMode;
        set {
            switch (value) {
                // These modes do not track an active stage, so ModelIDs and ModelIDsForType list
                // every model while they are set.
                case ModelInspectionMode.Default or ModelInspectionMode.Timeline or ModelInspectionMode.BeforeAfterSlider:
                    ActiveStage = -1;
                    break;
                case ModelInspectionMode.Toggle:
                    // In Toggle mode the valid active stage must be either FirstStage or LastStage, so we set
                    // it explicitly here, and its models are projected and given to the renderer.
                    ActiveStage = (int)FirstStage;
                    // _inspectionMode is still the old value while this runs, because it is only
                    // assigned after the switch.
                    RenderModels(FirstStage);
                    break;
            }

            _inspectionMode = value;
        }
    }

    /// <summary>
    /// Write-only: it sets the flag on every model's material, whatever the current mode.
    /// </summary>
    public bool ShowTextureIfAvailable {
        set {
            foreach (var model in _models.Values)
            {
                model.RenderModel.Material.ShowTextureIfAvailable = value;
            }

            DidUpdate?.Invoke();
        }
    }

    /// <summary>
    /// Listeners are invoked through a null check, so having no subscriber is allowed.
    /// </summary>
    public Action DidUpdate;

    public IRenderer Renderer => _renderer;

    /// <summary>
    /// Returns the ids of models that match both type and affiliation, taken from all models or, in
    /// Toggle mode, only from the active stage.
    /// </summary>
    public HashSet<string> ModelIDsForType(ModelType modelType, ModelAffiliation affiliation)
    {
        switch (InspectionMode)
        {
            case ModelInspectionMode.Default or ModelInspectionMode.Timeline or ModelInspectionMode.BeforeAfterSlider:
                return _models.ToList()
                                    .Where(m => m.Value.ModelAffiliation == affiliation && m.Value.RenderModel.ModelType == modelType)
                                    .Select(m => m.Key)
                                    .ToHashSet();
            case ModelInspectionMode.Toggle:
                // Starts from the active stage's model ids and goes through _models to read each
                // model's affiliation and type.
                return _treatmentStages[(uint)ActiveStage].Select(arg => arg.Key)
                                        .ToHashSet()
                                        .Select(id => _models[id])
                                        .ToList()
                                        .Where(m => m.ModelAffiliation == affiliation && m.RenderModel.ModelType == modelType)
                                        .Select(m => m.Id)
                                        .ToHashSet();
            default:
                throw new IndexOutOfRangeException("Unknown ModelInspectionMode");
        }
    }

    public HashSet<string> ModelIDs
    {
        get
        {
            switch (InspectionMode)
            {
                case ModelInspectionMode.Default or ModelInspectionMode.Timeline or ModelInspectionMode.BeforeAfterSlider:
                    return _models.Select(m => m.Key).ToHashSet();
                case ModelInspectionMode.Toggle:
                    // In Toggle mode only models registered in the active stage count, so
                    // SetOpacity fails for models of the other stage.
                    return
                        _treatmentStages[(uint)ActiveStage].Select(arg => arg.Key)
                        .ToHashSet()
                        .Select(id => _models[id])
                        .ToList()
                        .Select(m => m.Id)
                        .ToHashSet();
                default:
                    throw new IndexOutOfRangeException("Unknown ModelInspectionMode");
            }
        }
    }

    /// <summary>
    /// Each model is added to _models before SetStages runs, because AddOrUpdateStage throws for
    /// ids it cannot find. A duplicate id throws partway through, and models added before it stay
    /// in place. Every model yields at least stage 0, so a non-empty set always leaves a first
    /// stage for RenderFirstStage.
    /// </summary>
    public void GPUSetup(GL gl, HashSet<DentalModel> dentalModels)
    {
        _renderer.gl = gl;

        lock (_lock)
        {
            foreach (var dentalModel in dentalModels)
            {
                var modelId = dentalModel.ModelId;
                if (_models.ContainsKey(modelId))
                {
                    throw new Exception("Model with id " + modelId + " already exists");
                }
                var renderModel = PrepareFacetModel(dentalModel);
                var model = new Models.Model(modelId, renderModel, dentalModel.ModelAffiliation);
                _models.Add(model.Id, model);
                SetStages(dentalModel);
            }
        }
        IsReady = true;
        RenderFirstStage();
    }

    ~ModelHandler()
    {
        // Disposes every render model and empties the collections when the handler is finalized.
        Clear();
    }

    /// <summary>
    /// Both stages must be registered, since their stage dictionaries are read without a null
    /// check. ActiveStage is not changed by a fade.
    /// </summary>
    public void FadeBetweenStages(uint fromStage, uint toStage, float interpolation)
    {
        _renderer.UpdateRendering = true;
        var renderModels = ProjectedInterpolatedModelsForStages(fromStage, toStage, interpolation);
        _renderer.Render(renderModels);
        _renderer.UpdateRendering = true;
        DidUpdate?.Invoke();
    }

    public void ResetOpacities()
    {
        foreach (var model in _models.Values)
        {
            model.RenderModel.Material.ResetToInitialOpacity();
        }

        DidUpdate?.Invoke();
    }

    /// <summary>
    /// Succeeds only for ids visible in the current inspection mode. Unknown or hidden ids return
    /// false and raise no event.
    /// </summary>
    public bool SetOpacity(String modelId, float opacity)
    {
        if (ModelIDs.Contains(modelId))
        {
            _models[modelId].RenderModel.Material.Opacity = opacity;
            _renderer.UpdateRendering = true;
            DidUpdate?.Invoke();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns true if at least one id was changed. DidUpdate fires once for each success and once
    /// more at the end. Example: three ids with two visible raise it three times and return true.
    /// </summary>
    public bool SetOpacities(HashSet<string> modelIds, float opacity)
    {
        var result = false;
        foreach (var modelId in modelIds)
        {
            result |= SetOpacity(modelId, opacity);
        }

        DidUpdate?.Invoke();
        return result;
    }

    public float CurrentOpacity(string modelId)
    {
        // The dictionary indexer throws for an unknown id, whatever the inspection mode.
        return _models[modelId].RenderModel.Material.Opacity;
    }

    /// <summary>
    /// Disposes render models and clears models and stages; _gingivaIDForStage, IsReady and
    /// ActiveStage are left as they are.
    /// </summary>
    public void Clear()
    {
        lock (_lock)
        {
            foreach (var model in _models.Values)
            {
                model.RenderModel.Dispose();
            }

            _models.Clear();
            _treatmentStages.Clear();
        }
    }

    public void SetStages(DentalModel model)
    {
        // A model with an empty stage list is placed at stage 0 with the identity matrix. A model
        // with stages gets only the stages it lists, even if stage 0 is not among them.
        if (model.Stages.Count == 0)
        {
            // There is no treatment stages attached to the model, the model is ready to render as it
            // is. This is done in order to prepare the model for being able to render at stage 0
            AddOrUpdateStage(0, model.ModelId, model.ModelType, model.ModelAffiliation, MatrixAffine4x4f.Identity);
        }
        else
        {
            foreach (var (stageNumber, value) in model.Stages)
            {
                AddOrUpdateStage(stageNumber, model.ModelId, model.ModelType, model.ModelAffiliation, value);
            }
        }
    }

    /// Render a treatment stage predefined in the model handler
    /// stageNumber: the predefined stage to render
    /// returns: void
    public void Render(uint stageNumber)
    {
        // Before GPUSetup finishes, rendering is a no-op.
        if (!IsReady)
        {
            return;
        }

        _renderer.UpdateRendering = true;

        switch (InspectionMode)
        {
            case ModelInspectionMode.BeforeAfterSlider:
            case ModelInspectionMode.Default:
                RenderModels(stageNumber);
                break;
            case ModelInspectionMode.Timeline:
                // Redraws whatever projection each model already has; ActiveStage stays as it was.
                _renderer.Render(); // We don't change models in this inspection mode
                break;
            case ModelInspectionMode.Toggle:
                // If the requested stage is already active, only redraw; otherwise project and
                // show the requested stage.
                if (ActiveStage == stageNumber && InspectionMode == ModelInspectionMode.Toggle)
                {
                    _renderer.Render();
                }
                else
                {
                    RenderModels(stageNumber);
                }

                break;
        }
    }

    public void RenderFirstStage()
    {
        Render(FirstStage);
    }

    public void RenderLastStage()
    {
        // The highest stage number, or -1 when there are no stages.
        var lastStage = _treatmentStages.Count == 0 ? -1 : (int)LastStage;
        if (lastStage < 0)
        {
            throw new IndexOutOfRangeException($"Internal error: stage number should be >= 0 (was {lastStage})");
        }

        Render((uint)lastStage);
    }
    
    /// <summary>
    /// Builds a render model on the current GL object. After each setup a full garbage collection
    /// runs and waits for finalizers. A schema error is swallowed, and the render model is returned
    /// as setup left it. An out-of-memory error is thrown again as a new exception.
    /// </summary>
    private RenderModel PrepareFacetModel(DentalModel dentalModel)
    {
        var model = new RenderModel(_renderer.gl);
        
        try
        {
            model.SetupRenderModel(dentalModel);
            
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
        catch (System.Xml.Schema.XmlSchemaException)
        {
            //Schema not satisfactory
        }
        catch (OutOfMemoryException)
        {
            throw new OutOfMemoryException();
        }
        return model;
    }

    /// <summary>
    /// Throws if the model id is unknown. Adding the same stage and id again replaces the stored
    /// transformation, and gingiva models also record their id for the stage and affiliation.
    /// </summary>
    public void AddOrUpdateStage(uint stageNumber, string modelId, ModelType modelType,
        ModelAffiliation affiliation, MatrixAffine4x4f modelTransformation)
    {
        if (!_models.ContainsKey(modelId))
        {
            throw new Exception("Model with id " + modelId + " not found");
        }

        _treatmentStages.AddOrUpdate(stageNumber, modelId, modelType, affiliation, modelTransformation);
        if (modelType == ModelType.Gingiva)
        {
            _gingivaIDForStage[(stageNumber, affiliation)] = modelId;
        }
    }

    public void FitCamera(float viewWidth, float viewHeight, float scale, bool resetPosition)
    {
        // The bounds cover every stage, so the camera frame does not change when stepping between
        // stages.
        _renderer.FitCamera(viewWidth, viewHeight, BoundingVolumeAllStages(), resetPosition);
        _renderer.Scale(scale);
        _renderer.UpdateRendering = true;
    }

    private void RenderModels(uint stageNumber)
    {
        // An unregistered stage draws nothing and leaves ActiveStage unchanged.
        if (_treatmentStages[stageNumber] == null) return;

        _renderer.Render(ProjectModelsForStage(stageNumber));
        // Set only after the render call, so ActiveStage always names the stage last projected.
        ActiveStage = (int)stageNumber;
    }

    /// Returns the bounding volume of all stage. This is used for fitting the camera at initialization
    /// time. The total bounds are updated by adding the stage time by time.
    /// returns: BoundingVolume
    private BoundingVolume BoundingVolumeAllStages()
    {
        var totalBoundingVolume = new BoundingVolume();
        foreach (var stageNumber in AvailableStages)
        {
            var stageBounds = CalculateModelBoundariesForStage(stageNumber);
            totalBoundingVolume.Add(stageBounds);
        }
        return totalBoundingVolume;
    }

    /// <summary>
    /// The returned models are the shared instances from _models, with their projection overwritten
    /// for this stage.
    /// </summary>
    private List<RenderModel> ProjectModelsForStage(uint stageNumber)
    {
        var modelStages = _treatmentStages[stageNumber];
        var renderModels = new List<RenderModel>();
        foreach (var (_, modelStage) in modelStages)
        {
            var renderModel = _models[modelStage.ModelId].RenderModel;
            renderModel.SetModelProjection(modelStage.Transformation);
            renderModels.Add(renderModel);
        }
        return renderModels;
    }

    /// Get a list of the bounds of all models for the given stage
    /// returns: List of bounds of all models for the stage
    private List<Silk.NET.Maths.Vector3D<float>> CalculateModelBoundariesForStage(uint stageNumber)
    {
        var modelStages = _treatmentStages[stageNumber];
        var bounds = new List<Silk.NET.Maths.Vector3D<float>>();
        foreach (var (_, modelStage) in modelStages)
        {
            // Uses the model's current ModelProjection, not this stage's Transformation, so the
            // result depends on what was last projected.
            var renderModel = _models[modelStage.ModelId].RenderModel;

            // Skip objects that are almost fully transparent
            if (renderModel.Material.Opacity < 0.001)
            {
                continue;
            }

            var modelProjection = renderModel.ModelProjection;
            // Transform applies the translation row as well.
            var maxBounds = Silk.NET.Maths.Vector3D.Transform(renderModel.MaxBoundsNonProjected, modelProjection);
            var minBounds = Silk.NET.Maths.Vector3D.Transform(renderModel.MinBoundsNonProjected, modelProjection);

            // Only the two transformed corners are added, as points for the bounding volume to
            // enclose.
            bounds.Add(maxBounds);
            bounds.Add(minBounds);
        }
        return bounds;
    }
    
    /// Projects the models of fromStage, interpolated towards their transformation in toStage
    /// For a gingiva model missing in toStage:
    /// interpolation >= 0.5 : get the second model (to)
    /// interpolation < 0.5: get the first model (from)
    /// returns: List<RenderModel>
    private List<RenderModel> ProjectedInterpolatedModelsForStages(uint fromStage, uint toStage, float interpolation)
    {
        var modelStagesFrom = _treatmentStages[fromStage];
        var modelStagesTo = _treatmentStages[toStage];
        var renderModels = new List<RenderModel>();
        // Only models of fromStage are emitted; a model found only in toStage appears solely
        // through the gingiva swap below.
        foreach (var (id, modelStageFrom) in modelStagesFrom)
        {
            var renderModelFrom = _models[modelStageFrom.ModelId].RenderModel;
            if (modelStagesTo.ContainsKey(id))
            {
                var transformationTo = modelStagesTo[id].Transformation;
                renderModelFrom.SetInterpolatedModelProjection(modelStageFrom.Transformation, transformationTo, interpolation);
            }
            else
            {
                // A gingiva that is missing in toStage is matched with that stage's gingiva of the
                // same affiliation. Any other missing model stays at its fromStage transformation.
                if (renderModelFrom.ModelType == ModelType.Gingiva &&
                    _gingivaIDForStage.ContainsKey((toStage, modelStageFrom.Affiliation)))
                {
                    renderModelFrom = ProjectGingiva(toStage, modelStagesTo, modelStageFrom,
                        renderModelFrom, interpolation);
                }
                else
                {
                    renderModelFrom.SetModelProjection(modelStageFrom.Transformation);
                }
            }

            renderModels.Add(renderModelFrom);
        }
        return renderModels;
    }

    /// <summary>
    /// Example: at 0.3 the fromStage gingiva is drawn 30% of the way toward the toStage gingiva's
    /// transformation. At 0.7 the toStage gingiva model is drawn at its own transformation instead.
    /// </summary>
    private RenderModel ProjectGingiva(uint toStage, Dictionary<string, ModelStage> modelsToStage,
        ModelStage modelFromStage,
        RenderModel fromRenderModel, float interpolation)
    {
        // Get gingiva transformation from toStage if it is the only gingiva model in that stage with the same ModelAffiliation
        var id = _gingivaIDForStage[(toStage, modelFromStage.Affiliation)];
        // The id comes from _gingivaIDForStage for toStage, and AddOrUpdateStage records it
        // together with the stage entry.
        var modelStageTo = modelsToStage[id];

        if (interpolation < 0.5f)
        {
            var transformationTo = modelStageTo.Transformation;
            fromRenderModel.SetInterpolatedModelProjection(modelFromStage.Transformation, transformationTo, interpolation);
        }
        else
        {
            // From the midpoint on, the model itself is swapped for the toStage gingiva rather
            // than interpolated further.
            fromRenderModel = _models[id].RenderModel;
            fromRenderModel.SetModelProjection(modelStageTo.Transformation);
        }

        return fromRenderModel;
    }
}
