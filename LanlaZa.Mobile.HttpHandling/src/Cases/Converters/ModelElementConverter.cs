/*
 * Converts a model's type-class string and its model elements into a pair of ModelType and jaw
 * affiliation. The type class is compared exactly and case-sensitively against a fixed series of
 * names, and the first match returns. Most types take their jaw from the tooth number of the first
 * restoration of the first element: numbers above 16 mean the lower jaw and the rest mean the
 * upper jaw. Antagonists use the same test with the jaws swapped. A few types have a fixed
 * affiliation, and an unmatched name yields Undefined with Unknown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanlaZa.Communicate.MetaDataService.Dto;
using ModelAffiliation = LanlaZa.Mobile.DataStructures.Model.ModelAffiliation;
using ModelType = LanlaZa.Mobile.DataStructures.Model.ModelType;

namespace LanlaZa.Mobile.HttpHandling.Cases.Converters
{
    internal static class ModelElementConverter
    {
        /// <summary>
        /// typeClass must not be null, because Equals is called on it directly. modelElements may
        /// be null or empty, which leads to ModelAffiliation.Unknown wherever the affiliation is
        /// derived. Some names share a result: "Denture" and "GingivaFullDenture" both give
        /// GingivaFullDenture, and "GenericPrePrep" gives MasterModel as Preparation does.
        /// </summary>
        internal static (ModelType, ModelAffiliation) ModelTypeForTypeClass(string typeClass, IReadOnlyCollection<ModelElement> modelElements)
        {
            // Two spellings are accepted. For example, a first tooth number of "30" gives
            // OpposingModel with Upper.
            if (typeClass.Equals("Antagonist") || typeClass.Equals("AntagonistModel"))
                return (ModelType.OpposingModel, GetAntagonistAffiliationFromModelElements(modelElements));
            
            // Preparation models are given the type MasterModel, and their jaw uses the normal
            // tooth-number rule rather than the inverted antagonist rule.
            if (typeClass.Equals("Preparation") || typeClass.Equals("PreparationModel"))
                return (ModelType.MasterModel, GetAffiliationFromModelElements(modelElements));
            
            // The jaw-model names carry their jaw directly, so modelElements is not read.
            if (typeClass.Equals("UpperJaw"))
                return (ModelType.JawModel, ModelAffiliation.Upper);

            if (typeClass.Equals("LowerJaw"))
                return (ModelType.JawModel, ModelAffiliation.Lower);

            // GenericDoublePrep is typed as Restoration, not MasterModel, but its affiliation
            // still uses the normal tooth-number rule.
            if (typeClass.Equals("GenericDoublePrep"))
                return (ModelType.Restoration, GetAffiliationFromModelElements(modelElements));

            if (typeClass.Equals("GenericPrePrep"))
                return (ModelType.MasterModel, GetAffiliationFromModelElements(modelElements));

            // FullArch has a fixed affiliation of its own, whatever the elements contain.
            if (typeClass.Equals("FullArch"))
                return (ModelType.FullArch, ModelAffiliation.FullArch);

            if (typeClass.Equals("Waxup"))
                return (ModelType.Waxup, GetAffiliationFromModelElements(modelElements));

            if (typeClass.Equals("WaxupBridge"))
                return (ModelType.WaxupBridge, GetAffiliationFromModelElements(modelElements));

            if (typeClass.Equals("PreparationImpression"))
                return (ModelType.PreparationImpression, GetAffiliationFromModelElements(modelElements));

            if (typeClass.Equals("ImpSingleTray"))
                return (ModelType.TypeTrayImpression, GetAffiliationFromModelElements(modelElements));

            if (typeClass.Equals("ImpPostTripleTray"))
                return (ModelType.TriplePostTrayImpression, GetAffiliationFromModelElements(modelElements));

            if (typeClass.Equals("ImpAntTripleTray"))
                return (ModelType.TripleAntTrayImpression, GetAffiliationFromModelElements(modelElements));

            if (typeClass.Equals("Posts"))
                return (ModelType.OrthodonticsPosts, GetAffiliationFromModelElements(modelElements));

            if (typeClass.Equals("WaxRim"))
                return (ModelType.BiteMaster, GetAffiliationFromModelElements(modelElements));

            if (typeClass.Equals("AbutmentAlignment"))
                return (ModelType.ImplantAbutmentAlignment, GetAffiliationFromModelElements(modelElements));

            // Crown, Coping and TelescopeCrown map to the ModelType members whose names end in Old
            // or OldCoping.
            if (typeClass.Equals("Crown"))
                return (ModelType.CrownOld, GetAffiliationFromModelElements(modelElements));

            if (typeClass.Equals("Coping"))
                return (ModelType.TelescopeOldCoping, GetAffiliationFromModelElements(modelElements));
                
            if (typeClass.Equals("TelescopeCrown"))
                return (ModelType.TelescopeOldSuprastructure, GetAffiliationFromModelElements(modelElements));

            if (typeClass.Equals("Abutment"))
                return (ModelType.ImplantAbutment, GetAffiliationFromModelElements(modelElements));

            if (typeClass.Equals("Inlay"))
                return (ModelType.Inlay, GetAffiliationFromModelElements(modelElements));

            if (typeClass.Equals("Onlay"))
                return (ModelType.Onlay, GetAffiliationFromModelElements(modelElements));

            if (typeClass.Equals("Veneer"))
                return (ModelType.Veneer, GetAffiliationFromModelElements(modelElements));

            if (typeClass.Equals("AbutmentWaxup"))
                return (ModelType.ImplantAbutmentWaxup, GetAffiliationFromModelElements(modelElements));
            
            if (typeClass.Equals("Pontic"))
                return (ModelType.Pontic, GetAffiliationFromModelElements(modelElements));
            
            if (typeClass.Equals("CrownPontic"))
                return (ModelType.CrownPontic, GetAffiliationFromModelElements(modelElements));
            
            if (typeClass.Equals("AnatomicalCoping"))
                return (ModelType.AnatomicalCoping, GetAffiliationFromModelElements(modelElements));
            
            if (typeClass.Equals("AnatomicalPontic"))
                return (ModelType.AnatomicalPontic, GetAffiliationFromModelElements(modelElements));
            
            if (typeClass.Equals("TemporaryVPrepCrown"))
                return (ModelType.TemporaryVPrepCrown, GetAffiliationFromModelElements(modelElements));
            
            if (typeClass.Equals("TemporaryVPrepCrownPontic"))
                return (ModelType.TemporaryVPrepCrownPontic, GetAffiliationFromModelElements(modelElements));
            
            if (typeClass.Equals("TemporaryCrownPontic"))
                return (ModelType.TemporaryCrownPontic, GetAffiliationFromModelElements(modelElements));
            
            if (typeClass.Equals("AbutmentAnatomical"))
                return (ModelType.AbutmentAnatomical, GetAffiliationFromModelElements(modelElements));

            if (typeClass.Equals("AbutmentScrewRetainedCrown"))
                return (ModelType.AbutmentScrewRetainedCrown, GetAffiliationFromModelElements(modelElements));

            if (typeClass.Equals("PostAndCoreStandard"))
                return (ModelType.PostAndCoreStandard, GetAffiliationFromModelElements(modelElements));

            if (typeClass.Equals("PostAndCoreRetainedCrown"))
                return (ModelType.PostAndCoreRetainedCrown, GetAffiliationFromModelElements(modelElements));

            if (typeClass.Equals("PostAndCoreAnatomical"))
                return (ModelType.PostAndCoreAnatomical, GetAffiliationFromModelElements(modelElements));

            if (typeClass.Equals("PostAndCoreTelescope"))
                return (ModelType.PostAndCoreTelescope, GetAffiliationFromModelElements(modelElements));

            if (typeClass.Equals("Gingiva"))
                return (ModelType.Gingiva, GetAffiliationFromModelElements(modelElements));

            if (typeClass.Equals("GingivaFullDenture"))
                return (ModelType.GingivaFullDenture, GetAffiliationFromModelElements(modelElements));

            if (typeClass.Equals("SurgicalGuide"))
                return (ModelType.SurgicalGuide, GetAffiliationFromModelElements(modelElements));

            if (typeClass.Equals("Appliance"))
                return (ModelType.Appliance, GetAffiliationFromModelElements(modelElements));

            if (typeClass.Equals("Tissue"))
                return (ModelType.Tissue, GetAffiliationFromModelElements(modelElements));

            if (typeClass.Equals("ArtificialTooth"))
                return (ModelType.ArtificialTooth, GetAffiliationFromModelElements(modelElements));

            if (typeClass.Equals("Clasp"))
                return (ModelType.Clasp, GetAffiliationFromModelElements(modelElements));

            if (typeClass.Equals("MarginLine"))
                return (ModelType.MarginLineModel, GetAffiliationFromModelElements(modelElements));

            // Face is never tied to a jaw, so it is always Unknown.
            if (typeClass.Equals("Face"))
                return (ModelType.Face, ModelAffiliation.Unknown);

            if (typeClass.Equals("Denture"))
                return (ModelType.GingivaFullDenture, GetAffiliationFromModelElements(modelElements));

            // Any name not listed, including differences in letter case, falls through to here.
            return (ModelType.Undefined, ModelAffiliation.Unknown);
        }

        /// <summary>
        /// Looks only at the first restoration of the first element, so later elements and
        /// restorations never affect the result. The guard clauses above the First() calls keep
        /// those calls from throwing on empty collections. Examples: "8" gives Upper, "16" gives
        /// Upper, "17" gives Lower, and a non-numeric or null number gives Unknown.
        /// </summary>
        private static ModelAffiliation GetAffiliationFromModelElements(IReadOnlyCollection<ModelElement> modelElements)
        {
            if (modelElements == null || modelElements.Count == 0 || modelElements.First().Restorations == null ||
                modelElements.First().Restorations.Count == 0)
                return ModelAffiliation.Unknown;

            var restoration = modelElements.First().Restorations.First();
            var unn = restoration.Unn;
            if (unn == null)
                return ModelAffiliation.Unknown;

            // int.TryParse accepts surrounding whitespace and a sign. Zero or a negative number is
            // not above 16, so it gives Upper.
            if (int.TryParse(unn, out var intValue))
            {
                if (intValue > 16)
                    return ModelAffiliation.Lower;
                return ModelAffiliation.Upper;
            }

            return ModelAffiliation.Unknown;
        }

        /// <summary>
        /// Repeats the guards and parsing of GetAffiliationFromModelElements with the two jaws
        /// swapped. For example, "5" gives Lower and "20" gives Upper. The Unknown cases are
        /// identical.
        /// </summary>
        private static ModelAffiliation GetAntagonistAffiliationFromModelElements(IReadOnlyCollection<ModelElement> modelElements)
        {
            if (modelElements == null || modelElements.Count == 0 || modelElements.First().Restorations == null ||
                modelElements.First().Restorations.Count == 0)
                return ModelAffiliation.Unknown;

            var restoration = modelElements.First().Restorations.First();
            var unn = restoration.Unn;
            if (unn == null)
                return ModelAffiliation.Unknown;

            // The threshold must stay 16 to mirror GetAffiliationFromModelElements. Otherwise an
            // antagonist and its preparation could end up on the same jaw.
            if (int.TryParse(unn, out var intValue))
            {
                if (intValue > 16)
                    return ModelAffiliation.Upper;
                return ModelAffiliation.Lower;
            }

            return ModelAffiliation.Unknown;
        }
    }
}
