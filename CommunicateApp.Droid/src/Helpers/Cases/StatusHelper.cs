/*
 * Nothing here holds state; every result comes from a switch on the CaseState, plus a resource
 * lookup through the passed Context for labels and colours. The label is shared by both sides.
 * Each of the three public step, outcome and colour methods only routes on isClinic to a private
 * clinic or lab table. Unlisted states are handled in two ways: the label and colour tables throw
 * NotSupportedException, while the step and outcome tables fall back to 0 and StepType.Empty. So a
 * state added to one table but not another can show a step and outcome and then fail when its
 * colour is requested.
 */
using System;
using Android.Graphics;
using CommunicateApp.Droid.UI.Custom;
using LanlaZa.Mobile.DataStructures.Case;

namespace CommunicateApp.Droid.Helpers.Cases
{
    /// <summary>
    /// Maps a case state to its label, progress step, step outcome and colour, with separate clinic
    /// and lab tables for the step, outcome and colour.
    /// </summary>
    public static class StatusHelper
    {
        /// <summary>
        /// Highest step GetStepForStateClinic returns, since Deactivated maps to 5.
        /// </summary>
        public const int CountStateStepsClinic = 5;
        /// <summary>
        /// Highest step GetStepForStateLab returns, since Deactivated maps to 3.
        /// </summary>
        public const int CountStateStepsLab = 3;

        /// <summary>
        /// Throws NotSupportedException for any state not listed, so a new CaseState value needs an
        /// entry here.
        /// </summary>
        public static string GetStatusTranslation(Android.Content.Context context, CaseState status)
        {
            // Both PreparationsDesigned and PreparationsDesignReceived give the same design-review
            // label. Unknown is the only case that does not read a string resource: it returns the
            // enum name from ToString, so that label is the same whatever the Context's language.
            return status switch
                   {
                       CaseState.Delivered              => context.GetString(Resource.String.Stage_Delivered),
                       CaseState.ConnectToClinic        => context.GetString(Resource.String.Stage_AwaitingDelivery),
                       CaseState.InCutoff               => context.GetString(Resource.String.Stage_Cutoff),
                       CaseState.InProduction           => context.GetString(Resource.String.Stage_InProduction),
                       CaseState.Received               => context.GetString(Resource.String.Stage_Received),
                       CaseState.InProgressPartSaveCase => context.GetString(Resource.String.Stage_Scanning),
                       CaseState.SentFromClinic         => context.GetString(Resource.String.Stage_Sent),
                       CaseState.Cancelled              => context.GetString(Resource.String.Stage_Canceled),
                       CaseState.Draft                  => context.GetString(Resource.String.Stage_Draft),
                       CaseState.Deactivated            => context.GetString(Resource.String.Stage_Deleted),
                       CaseState.PreparationsDesigned or CaseState.PreparationsDesignReceived => context.GetString(Resource.String.Stage_DesignReview),
                       CaseState.PreparationsDesignApproved => context.GetString(Resource.String.Stage_DesignApproved),
                       CaseState.PreparationsDesignRejected => context.GetString(Resource.String.Stage_DesignRejected),
                       CaseState.Unknown                => CaseState.Unknown.ToString(),
                       _                                => throw new NotSupportedException($"Unsupported OrderState: {status}")
                   };
        }

        /// <summary>
        /// Returns 0 for a state that the chosen side does not list, rather than throwing.
        /// </summary>
        public static int GetStepForState(CaseState state, bool isClinic)
        {
            // The same state can land on different steps per side. For example, Received gives 3
            // for a clinic and 1 for a lab, and Deactivated gives 5 and 3, matching
            // CountStateStepsClinic and CountStateStepsLab. Listed states use steps 1 up to those
            // counts, so 0 marks only an unlisted state such as Unknown.
            return isClinic ? GetStepForStateClinic(state) : GetStepForStateLab(state);
        }

        /// <summary>
        /// Several states share a step, so the step alone cannot tell them apart; Received and
        /// Cancelled are both 3.
        /// </summary>
        private static int GetStepForStateClinic(CaseState state)
        {
            // The clinic scale runs Draft or InProgressPartSaveCase 1, SentFromClinic 2, Received
            // or any design-review state 3, ConnectToClinic, Delivered or InCutoff 4, and
            // Deactivated 5. Unknown and InProduction are not listed and give 0.
            return state switch
                   {
                       CaseState.InProgressPartSaveCase => 1,
                       CaseState.Draft                  => 1,
                       CaseState.SentFromClinic         => 2,
                       CaseState.Received               => 3,
                       CaseState.Cancelled              => 3,
                       CaseState.PreparationsDesigned or CaseState.PreparationsDesignReceived or CaseState.PreparationsDesignApproved or CaseState.PreparationsDesignRejected => 3,
                       CaseState.ConnectToClinic        => 4,
                       CaseState.Delivered              => 4,
                       CaseState.InCutoff               => 4,
                       CaseState.Deactivated            => 5,
                       _                                => 0
                   };
        }

        /// <summary>
        /// InProduction appears only here, so on the clinic side it falls to step 0.
        /// </summary>
        private static int GetStepForStateLab(CaseState state)
        {
            // The lab scale has three steps: 1 for arrival-side states including Received and
            // Cancelled, 2 for production, design, Delivered and InCutoff, and 3 for Deactivated.
            // Draft, ConnectToClinic and Unknown give 0.
            return state switch
                   {
                       CaseState.InProgressPartSaveCase => 1,
                       CaseState.SentFromClinic         => 1,
                       CaseState.Received               => 1,
                       CaseState.Cancelled              => 1,
                       CaseState.InProduction           => 2,
                       CaseState.PreparationsDesigned or CaseState.PreparationsDesignReceived or CaseState.PreparationsDesignApproved or CaseState.PreparationsDesignRejected => 2,
                       CaseState.Delivered              => 2,
                       CaseState.InCutoff               => 2,
                       CaseState.Deactivated            => 3,
                       _                                => 0
                   };
        }

        /// <summary>
        /// Pairs with GetStepForState; the outcome colours the step that call returns.
        /// </summary>
        public static StepType GetStepTypeForOrderState(CaseState state, bool isClinic)
        {
            // Read together with GetStepForState, this gives a step and its outcome. For example,
            // PreparationsDesignRejected on the clinic side is step 3 with StepType.Unsuccessful,
            // while PreparationsDesignApproved is step 3 with StepType.Successful.
            return isClinic ? GetStepTypeForOrderStateClinic(state) : GetStepTypeForOrderStateLab(state);
        }

        /// <summary>
        /// Unlisted states give StepType.Empty rather than throwing.
        /// </summary>
        private static StepType GetStepTypeForOrderStateClinic(CaseState status)
        {
            // States sharing a step can have different outcomes. At step 1, Draft is Successful
            // while InProgressPartSaveCase is Disabled. At step 3, Designed and DesignReceived are
            // Disabled, Approved is Successful, and Rejected and Cancelled are Unsuccessful.
            // Unknown and InProduction fall to StepType.Empty.
            return status switch
                   {
                       CaseState.InProgressPartSaveCase => StepType.Disabled,
                       CaseState.Draft                  => StepType.Successful,
                       CaseState.SentFromClinic         => StepType.Successful,
                       CaseState.Received               => StepType.Successful,
                       CaseState.Cancelled              => StepType.Unsuccessful,
                       CaseState.PreparationsDesigned or CaseState.PreparationsDesignReceived => StepType.Disabled,
                       CaseState.PreparationsDesignApproved => StepType.Successful,
                       CaseState.PreparationsDesignRejected => StepType.Unsuccessful,
                       CaseState.ConnectToClinic        => StepType.Disabled,
                       CaseState.Delivered              => StepType.Successful,
                       CaseState.InCutoff               => StepType.Unsuccessful,
                       CaseState.Deactivated            => StepType.Successful,
                       _                                => StepType.Empty
                   };
        }

        /// <summary>
        /// Unlisted states, including Draft and ConnectToClinic, give StepType.Empty.
        /// </summary>
        private static StepType GetStepTypeForOrderStateLab(CaseState status)
        {
            // This table differs from the clinic one: SentFromClinic and
            // PreparationsDesignApproved are Disabled here, whereas the clinic side marks both
            // Successful. Unknown falls to StepType.Empty.
            return status switch
                   {
                       CaseState.InProgressPartSaveCase => StepType.Disabled,
                       CaseState.SentFromClinic         => StepType.Disabled,
                       CaseState.Received               => StepType.Successful,
                       CaseState.Cancelled              => StepType.Unsuccessful,
                       CaseState.InProduction           => StepType.Disabled,
                       CaseState.PreparationsDesigned or CaseState.PreparationsDesignReceived or CaseState.PreparationsDesignApproved => StepType.Disabled,
                       CaseState.PreparationsDesignRejected => StepType.Unsuccessful,
                       CaseState.Delivered              => StepType.Successful,
                       CaseState.InCutoff               => StepType.Unsuccessful,
                       CaseState.Deactivated            => StepType.Successful,
                       _                                => StepType.Empty
                   };
        }

        /// <summary>
        /// Throws for unlisted states, unlike the step methods, which return a default.
        /// </summary>
        public static Color GetColorForStatus(Android.Content.Context context, CaseState state, bool isClinic)
        {
            // A Context is needed because each colour is resolved from a colour resource through
            // GetColor and wrapped in a new Color. Unknown is listed on both sides, so it gives
            // inProgressStatusColor rather than throwing.
            return isClinic ? GetColorForClinicStatus(context, state) : GetColorForLabStatus(context, state);
        }

        /// <summary>
        /// Cancelled and InCutoff use redAttention, matching their Unsuccessful step outcome.
        /// </summary>
        private static Color GetColorForClinicStatus(Android.Content.Context context, CaseState status)
        {
            // The colour follows the clinic outcome table. States with a Successful outcome use
            // progressBarBackgroundColor, states with a Disabled outcome use
            // inProgressStatusColor, and states with an Unsuccessful outcome (Cancelled,
            // PreparationsDesignRejected, InCutoff) use redAttention. Unknown and InProduction,
            // whose outcome is Empty, get inProgressStatusColor. Changing an outcome above without
            // changing its colour here breaks that correspondence.
            return status switch
                   {
                       CaseState.Unknown                => new Color(context.GetColor(Resource.Color.inProgressStatusColor)),
                       CaseState.InProgressPartSaveCase => new Color(context.GetColor(Resource.Color.inProgressStatusColor)),
                       CaseState.Draft                  => new Color(context.GetColor(Resource.Color.progressBarBackgroundColor)),
                       CaseState.SentFromClinic         => new Color(context.GetColor(Resource.Color.progressBarBackgroundColor)),
                       CaseState.Received               => new Color(context.GetColor(Resource.Color.progressBarBackgroundColor)),
                       CaseState.Cancelled              => new Color(context.GetColor(Resource.Color.redAttention)),
                       CaseState.InProduction           => new Color(context.GetColor(Resource.Color.inProgressStatusColor)),
                       CaseState.PreparationsDesigned or CaseState.PreparationsDesignReceived => new Color(context.GetColor(Resource.Color.inProgressStatusColor)),
                       CaseState.PreparationsDesignApproved => new Color(context.GetColor(Resource.Color.progressBarBackgroundColor)),
                       CaseState.PreparationsDesignRejected => new Color(context.GetColor(Resource.Color.redAttention)),
                       CaseState.ConnectToClinic        => new Color(context.GetColor(Resource.Color.inProgressStatusColor)),
                       CaseState.Delivered              => new Color(context.GetColor(Resource.Color.progressBarBackgroundColor)),
                       CaseState.InCutoff               => new Color(context.GetColor(Resource.Color.redAttention)),
                       CaseState.Deactivated            => new Color(context.GetColor(Resource.Color.progressBarBackgroundColor)),
                       _                                => throw new NotSupportedException($"Unsupported OrderState: {status}")
                   };
        }

        /// <summary>
        /// Draft and ConnectToClinic are not listed and throw NotSupportedException on the lab
        /// side.
        /// </summary>
        private static Color GetColorForLabStatus(Android.Content.Context context, CaseState status)
        {
            // The same outcome-to-colour correspondence holds against the lab outcome table.
            // SentFromClinic, InProduction and the three Disabled design states use
            // inProgressStatusColor; Received, Delivered and Deactivated use
            // progressBarBackgroundColor; Cancelled, Rejected and InCutoff use redAttention.
            return status switch
                   {
                       CaseState.Unknown                => new Color(context.GetColor(Resource.Color.inProgressStatusColor)),
                       CaseState.InProgressPartSaveCase => new Color(context.GetColor(Resource.Color.inProgressStatusColor)),
                       CaseState.SentFromClinic         => new Color(context.GetColor(Resource.Color.inProgressStatusColor)),
                       CaseState.Received               => new Color(context.GetColor(Resource.Color.progressBarBackgroundColor)),
                       CaseState.Cancelled              => new Color(context.GetColor(Resource.Color.redAttention)),
                       CaseState.InProduction           => new Color(context.GetColor(Resource.Color.inProgressStatusColor)),
                       CaseState.PreparationsDesigned or CaseState.PreparationsDesignReceived or CaseState.PreparationsDesignApproved => new Color(context.GetColor(Resource.Color.inProgressStatusColor)),
                       CaseState.PreparationsDesignRejected => new Color(context.GetColor(Resource.Color.redAttention)),
                       CaseState.Delivered              => new Color(context.GetColor(Resource.Color.progressBarBackgroundColor)),
                       CaseState.InCutoff               => new Color(context.GetColor(Resource.Color.redAttention)),
                       CaseState.Deactivated            => new Color(context.GetColor(Resource.Color.progressBarBackgroundColor)),
                       _                                => throw new NotSupportedException($"Unsupported OrderState: {status}")
                   };
        }
    }
}
