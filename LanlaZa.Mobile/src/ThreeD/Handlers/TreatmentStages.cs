/*
 * Stores, for each stage number, the transformation of every model in that stage, keyed by model
 * id. AddOrUpdate creates a stage's dictionary on first use and replaces an existing entry for the
 * same model id. The indexer returns null for unknown stages, and Keys lists the stage numbers in
 * ascending order.
 */
using LanlaZa.Mobile.DataStructures.Algebra;
using LanlaZa.Mobile.DataStructures.Model;

namespace LanlaZa.Mobile.ThreeD.Handlers;

public class TreatmentStages
{
    private readonly Dictionary<uint, Dictionary<string, ModelStage>> _treatmentStages = new();

    public void AddIdentity(string modelId, ModelType modelType, ModelAffiliation affiliation)
    {
        var stageNumber = 0U;
        // Stage 0 with the identity matrix is the placement for a model that has no stages.
        AddOrUpdate(stageNumber, modelId, modelType, affiliation, MatrixAffine4x4f.Identity);
    }
    
    public void AddOrUpdate(uint stageNumber, string modelId, ModelType modelType, ModelAffiliation affiliation, MatrixAffine4x4f transformation)
    {
        if (_treatmentStages.ContainsKey(stageNumber))
        {
            var modelStage = new ModelStage(stageNumber, modelId, modelType, affiliation, transformation);
            // The stage already exists, so only this model's entry is added or replaced.
            _treatmentStages[stageNumber][modelId] = modelStage;
        }
        else
        {
            var modelStage = new ModelStage(stageNumber, modelId, modelType, affiliation, transformation);
            _treatmentStages[stageNumber] = new Dictionary<string, ModelStage>
            {
                [modelId] = modelStage
            };
        }
    }

    public void Clear()
    {
        _treatmentStages.Clear();
    }

    public int Count => _treatmentStages.Count;

    /// <summary>
    /// Rebuilt on each access, so callers get a sorted snapshot they can change without affecting
    /// the stages.
    /// </summary>
    public SortedSet<uint> Keys => new (_treatmentStages.Select(s => s.Key));

    /// <summary>
    /// Returns the live inner dictionary rather than a copy, so edits made through it change the
    /// stored stage.
    /// </summary>
    public Dictionary<string, ModelStage>? this[uint stageNumber] => _treatmentStages.ContainsKey(stageNumber)
        ? _treatmentStages[stageNumber]
        : null;
}

/// <summary>
/// An immutable record of one model's transformation in one stage.
/// </summary>
public class ModelStage : IComparer<ModelStage>, IComparable
{
    public readonly uint StageNumber;
    public readonly string ModelId;
    public readonly ModelType ModelType;
    public readonly ModelAffiliation Affiliation;
    public readonly MatrixAffine4x4f Transformation;

    public ModelStage(uint stageNumber, string modelId, ModelType modelType, ModelAffiliation affiliation, MatrixAffine4x4f transformation)
    {
        StageNumber = stageNumber;
        ModelId = modelId;
        ModelType = modelType;
        Affiliation = affiliation;
        Transformation = transformation;
    }

    /// <summary>
    /// Orders by stage number first, then by model id (ordinal).
    /// </summary>
    public int Compare(ModelStage? x, ModelStage? y)
    {
        // A null y sorts after any x. x must not be null, because its fields are read without a
        // check.
        if (y is null)
        {
            return -1;
        }

        var sameStage = x.StageNumber == y.StageNumber;
        var sameModelId = x.ModelId == y.ModelId;
        if (!(sameStage && sameModelId))
        {
            // Example: (stage 2, "b") against (3, "a") compares stages and gives a negative
            // result. (2, "b") against (2, "a") compares ids ordinally and gives a positive
            // result.
            return !sameStage
                ? x.StageNumber.CompareTo(y.StageNumber) 
                : string.CompareOrdinal(x.ModelId, y.ModelId);
        }
        return 0;
    }

    public int CompareTo(object? obj)
    {
        // The cast throws for an object that is not a ModelStage; null gives -1 through Compare.
        return Compare(this, (ModelStage?)obj);
    }
}
