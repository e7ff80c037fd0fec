/*
 * Maps a model type, plus ownership for files and documents, to the drawable resource id of its
 * slider icon. Several types share an icon, and any unlisted type falls back to the attachment
 * icon.
 */
using LanlaZa.Mobile.DataStructures.Model;

namespace CommunicateApp.Droid.UI.Custom
{
    public static class SliderTypes
    {
        /// <summary>
        /// Returns an Android drawable resource id. Affiliation is only read for File and Document.
        /// </summary>
        public static int SliderIconForModelType(ModelType modelType, ModelAffiliation affiliation)
        {
            switch (modelType)
            {
                case ModelType.Attachment:
                    return Resource.Drawable.attachment;

                case ModelType.File:
                case ModelType.Document:
                    // Only Own affiliation gets the own-file icon, and every other affiliation
                    // gets the plain file icon.
                    return affiliation != ModelAffiliation.Own ?  Resource.Drawable.file : Resource.Drawable.file_own;

                case ModelType.BP_Model:
                    return Resource.Drawable.ortho;

                case ModelType.BP_Casing:
                    return Resource.Drawable.ortho_case;

                // Denture, digitalized and scan models share one digitized icon.
                case ModelType.Denture:
                case ModelType.BP_Digitalized:
                case ModelType.Scan:
                    return Resource.Drawable.slider_digitized;

                case ModelType.Impression:
                    return Resource.Drawable.dent;

                case ModelType.Implant_Holder:
                    return Resource.Drawable.implant_holder;

                case ModelType.Implant_Abutment:
                    return Resource.Drawable.implant_abutment;

                case ModelType.Implant_Analog:
                    return Resource.Drawable.implant_analog;

                case ModelType.Implant_Screw:
                    return Resource.Drawable.implant_screw;

                case ModelType.Implant_Bar:
                    return Resource.Drawable.implant_bar;

                case ModelType.Attachment_Base:
                    return Resource.Drawable.attachment_base;

                case ModelType.Attachment_Inlay:
                    return Resource.Drawable.attachment_inlay;

                // Packed inlays reuse the plain inlay attachment icon, so the two look the same in
                // the slider.
                case ModelType.Attachment_Inlay_Packed:
                    return Resource.Drawable.attachment_inlay;

                case ModelType.HallAttachmentHousing:
                    return Resource.Drawable.hall;

                case ModelType.IPC_Inlay:
                    return Resource.Drawable.inlay;

                case ModelType.SlidingAttachmentWithScrewHousing:
                    return Resource.Drawable.screw;

                case ModelType.ScrewDockedAbutment:
                    return Resource.Drawable.abutment;

                case ModelType.Talon_Attachment:
                    return Resource.Drawable.talon;

                case ModelType.V3_SplintAttachments:
                    return Resource.Drawable.spring;

                case ModelType.V3_SplintAttachments_O_ball:
                    return Resource.Drawable.o_ball;

                // The packed O-ball uses the same icon as the unpacked one.
                case ModelType.V3_SplintAttachments_O_ball_Packed:
                    return Resource.Drawable.o_ball;

                case ModelType.BP_Residual_Teeth:
                    return Resource.Drawable.ortho_residual;

                case ModelType.BP_Gingiva:
                    return Resource.Drawable.ortho_gingiva;

                // Acrylic teeth and both splint types share the splint appliance icon.
                case ModelType.BP_Acrylic_Teeth:
                case ModelType.BP_Bruxl_Splint:
                case ModelType.BP_Clear_Splint:
                    return Resource.Drawable.appliance_splint;

                case ModelType.BP_Night_Guard:
                    return Resource.Drawable.appliance_night_guard;

                // Attachment lego bricks here
                case ModelType.AttachmentLegoBrick:
                // All three lego brick variants share one icon.
                case ModelType.NcTreatedLegoBrick:
                case ModelType.NcTreated_LegoBrickAb:
                    return Resource.Drawable.lego_brick;

                case ModelType.Process:
                    return Resource.Drawable.process;

                case ModelType.Annotation:
                    return Resource.Drawable.annotation;

                case ModelType.Snapshot:
                    return Resource.Drawable.snapshot;

                case ModelType.Preparation:
                    return Resource.Drawable.preparation;

                case ModelType.Measurement:
                    return Resource.Drawable.measurement;

                // Unlisted types reuse the Attachment icon, so they can't be told apart from
                // attachments by icon alone.
                default:
                    return Resource.Drawable.attachment;
            }
        }
    }
}
