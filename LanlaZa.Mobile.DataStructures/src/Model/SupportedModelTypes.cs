/*
 * Supplies the model types each audience may be shown: 47 entries for lab clinics and 17 for
 * patients. Every patient entry also appears in the lab clinic set. A caller typically tests
 * membership with Contains.
 */
using System.Collections.Generic;

namespace LanlaZa.Mobile.DataStructures.Model
{
    /// <summary>
    /// This static class defines which modeltypes are supported for labclinics and patients
    /// </summary>
    public static class SupportedModelTypes
    {
        /// <summary>
        /// Lab clinics also get preparation, impression, wax-up, abutment, post-and-core,
        /// temporary, guide and appliance types, which patients do not.
        /// </summary>
        public static HashSet<ModelType> SupportedModelTypesForLabClinic 
        {
            get 
            {
                // Built anew on each get, so a caller that edits the returned set does not change
                // what others receive. A repeated entry here would be ignored by the set, not
                // rejected.
                var modelTypes = new HashSet<ModelType>
                {
                    ModelType.Jaw,
                    ModelType.OrthoJaw,
                    ModelType.GenericDoublePreparation,
                    ModelType.GenericPrePreparation,
                    ModelType.FullArch,
                    ModelType.Waxup,
                    ModelType.WaxupBridge,                   
                    ModelType.PreparationImpression,
                    ModelType.ImpSingleTray,
                    ModelType.ImpPostTripleTray,
                    ModelType.ImpAntTripleTray,
                    ModelType.Posts,
                    ModelType.WaxRim,
                    ModelType.AbutmentAlignment,
                    ModelType.Crown,
                    ModelType.Coping,
                    ModelType.TelescopeCrown,
                    ModelType.Abutment,
                    ModelType.WaxupDesigned,    
                    ModelType.Inlay,
                    ModelType.Onlay,
                    ModelType.Veneer,                    
                    ModelType.AbutmentWaxup,
                    ModelType.Pontic,
                    ModelType.CrownPontic,
                    ModelType.AnatomicalCoping,
                    ModelType.AnatomicalPontic,
                    ModelType.TemporaryVPrepCrown,
                    ModelType.TemporaryVPrepCrownPontic,
                    ModelType.TemporaryCrownPontic,
                    ModelType.AbutmentAnatomical,
                    ModelType.AbutmentScrewRetainedCrown,
                    ModelType.PostAndCoreStandard,
                    ModelType.PostAndCoreRetainedCrown,
                    ModelType.PostAndCoreAnatomical,
                    ModelType.PostAndCoreTelescope,
                    ModelType.Gingiva,
                    ModelType.GingivaFullDenture,
                    ModelType.GingivaAnatomical,
                    ModelType.SurgicalGuide,
            ModelType.Appliance,
                    ModelType.Tissue,
                    ModelType.ArtificialTooth,
                    ModelType.Clasp,
                    ModelType.MarginLine,
                    ModelType.Face,
                    ModelType.Spline
                };
                
                return modelTypes;
            }            
        }

        /// <summary>
        /// Limited to jaw, arch, restoration, gingiva and face types.
        /// </summary>
        public static HashSet<ModelType> SupportedModelTypesForPatient 
        {
            get 
            {
                // Like the lab clinic set, it is rebuilt on every access.
                var modelTypes = new HashSet<ModelType>
                {
                    ModelType.Jaw,
                    ModelType.OrthoJaw,
                    ModelType.FullArch,
                    ModelType.Crown,
                    ModelType.Coping,
                    ModelType.TelescopeCrown,
                    ModelType.Inlay,
                    ModelType.Onlay,
                    ModelType.Veneer,                    
                    ModelType.Pontic,
                    ModelType.CrownPontic,
                    ModelType.AnatomicalCoping,
                    ModelType.AnatomicalPontic,
                    ModelType.Gingiva,
                    ModelType.GingivaFullDenture,
                    ModelType.GingivaAnatomical,
            ModelType.Face
                };

                return modelTypes;
            }
        }
    }
}
