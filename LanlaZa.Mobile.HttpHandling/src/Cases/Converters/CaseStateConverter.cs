/*
 * Turns the state and flag strings of a case into the app's enums. GetStateFromString and
 * GetStatusFromString each map one string to State or Status. GetOrderState combines a flag and a
 * type into a CaseState, using the clinic table or the lab table depending on the user's role.
 * Both tables are if/else chains in which earlier tests take precedence.
 * GetCaseStateAfterApproveReject applies an approve or reject to a CaseState that is already
 * known, and the source states it accepts are the design states those tables produce.
 */
using LanlaZa.Mobile.DataStructures.Case;
using Status = LanlaZa.Mobile.DataStructures.Case.Status;

namespace LanlaZa.Mobile.HttpHandling.Cases.Converters
{
    public static class CaseStateConverter
    {
        /// <summary>
        /// State-type strings, compared exactly and case-sensitively by the switch statements and
        /// == tests below. CreatedState and CreatedStateFlag hold the same text but are read by
        /// different methods.
        /// </summary>
        public const string MarginLineDesignedState = "MarginLineDesigned";
        public const string ManufacturedState = "Manufactured";
        public const string DesignedState = "Designed";
        public const string TreatmentDesignedState = "TreatmentDesigned";
        public const string ReadyForManufacturingState = "ReadyForManufacturing";
        public const string ScannedState = "Scanned";
        public const string DeletedState = "Deleted";
        public const string CreatedState = "Created";
        
        /// <summary>
        /// Flag strings, read from the stateFlag argument rather than stateType.
        /// </summary>
        public const string UndefinedStateFlag = "Undefined";
        public const string ApprovedStateFlag = "Approved";
        public const string RejectedStateFlag = "Rejected";
        public const string ReceivedStateFlag = "Received";
        public const string SentStateFlag = "Sent";
        public const string CreatedStateFlag = "Created";

        /// <summary>
        /// Only five type strings have a case here. Null and any other text, including
        /// ReadyForManufacturing, Manufactured and TreatmentDesigned, fall to State.Undefined.
        /// </summary>
        public static State GetStateFromString(string state)
        {
            switch (state)
            {
                case ScannedState:
                    return State.Scanned;
                // The incoming "MarginLineDesigned" becomes State.MarginLineDefined.
                case MarginLineDesignedState:
                    return State.MarginLineDefined;
                case DesignedState:
                    return State.Designed;
                case DeletedState:
                    return State.Deleted;
                case CreatedState:
                    return State.Created;
                default:
                    return State.Undefined;
            }
        }

        /// <summary>
        /// Received, Sent and Created all collapse into Status.Pending. "Undefined", null or any
        /// unlisted flag gives Status.Undefined.
        /// </summary>
        public static Status GetStatusFromString(string state)
        {
            switch (state)
            {
                case ApprovedStateFlag:
                    return Status.Approved;
                case RejectedStateFlag:
                    return Status.Rejected;
                case ReceivedStateFlag:
                case SentStateFlag:
                case CreatedStateFlag:
                    return Status.Pending;

                default:
                    return Status.Undefined;
            }
        }

        /// <summary>
        /// IsClinic is tested first, so a user flagged as both clinic and lab gets the clinic
        /// mapping. A user flagged as neither gets CaseState.Undefined.
        /// </summary>
        public static CaseState GetOrderState(string stateFlag, string stateType, Cases.Dto.UserInfo user)
        {
            var caseState = CaseState.Undefined;
            if (user.IsClinic)
            {
                caseState = GetClinicOrderState(stateFlag, stateType);
            }
            else if (user.IsLab)
            {
                caseState = GetLabOrderState(stateFlag, stateType);
            }

            return caseState;
        }

        /// <summary>
        /// The order of the tests matters, because the first matching branch wins. For example,
        /// flag "Rejected" with type "Manufactured" gives OrderHasBeenShipped, since the type test
        /// comes before the flag test. Flag "Undefined" gives NewCase whatever the type is.
        /// </summary>
        public static CaseState GetClinicOrderState(string stateFlag, string stateType)
        {
            CaseState state;
            if (stateFlag == UndefinedStateFlag)
            {
                state = CaseState.NewCase;
            }
            else if (stateType == MarginLineDesignedState)
            {
                state = CaseState.NewCase;
            }
            else if (stateType == ManufacturedState)
            {
                state = CaseState.OrderHasBeenShipped;
            }
            else if (stateFlag == ApprovedStateFlag)
            {
                // An approved flag gives PreparationsDesignApproved for the design-stage types and
                // for ReadyForManufacturing. Any other type counts as the manufacturer accepting
                // the order.
                switch (stateType)
                {
                    case DesignedState:
                    case TreatmentDesignedState:
                        state = CaseState.PreparationsDesignApproved;
                        break;
                    case ReadyForManufacturingState:
                        state = CaseState.PreparationsDesignApproved;
                        break;
                    default:
                        state = CaseState.AcceptedByManufacturer;
                        break;
                }
            }
            else if (stateType == ReadyForManufacturingState)
            {
                // This branch is reached only when the flag is not Undefined or Approved. Because
                // it comes before the Rejected test, "Rejected" with "ReadyForManufacturing" still
                // gives PreparationsDesignApproved.
                state = CaseState.PreparationsDesignApproved;
            }
            else if (stateFlag == RejectedStateFlag)
            {
                // A rejected design type means the design was rejected. A rejection on any other
                // type counts as the manufacturer declining the order.
                switch (stateType)
                {
                    case DesignedState:
                    case TreatmentDesignedState:
                        state = CaseState.PreparationsDesignRejected;
                        break;
                    default:
                        state = CaseState.DeclinedByManufacturer;
                        break;
                }
            }
            else if (stateType == DesignedState || stateType == TreatmentDesignedState)
            {
                // A design type whose flag is Sent, Received, Created or unknown means a design
                // has arrived and is waiting for the clinic's decision.
                state = CaseState.PreparationsDesignReceived;
            }
            else
            {
                // Only types with no earlier match reach this switch, so the flag alone decides.
                // Created, null or unknown flags give NewCase.
                switch (stateFlag)
                {
                    case ReceivedStateFlag:
                        state = CaseState.ReceivedForDesign;
                        break;
                    case SentStateFlag:
                        state = CaseState.SentForDesign;
                        break;
                    default:
                        state = CaseState.NewCase;
                        break;
                }
            }

            return state;
        }

        /// <summary>
        /// Uses the same chain as GetClinicOrderState but differs in three outcomes. An Undefined
        /// flag gives ReceivedForDesign instead of NewCase. Pending design types give
        /// PreparationsDesigned instead of PreparationsDesignReceived. The final fallback gives
        /// ReceivedForDesign for every flag.
        /// </summary>
        public static CaseState GetLabOrderState(string stateFlag, string stateType)
        {
            CaseState state;
            if (stateFlag == UndefinedStateFlag)
            {
                state = CaseState.ReceivedForDesign;
            }
            else if (stateType == MarginLineDesignedState)
            {
                state = CaseState.NewCase;
            }
            else if (stateType == ManufacturedState)
            {
                state = CaseState.OrderHasBeenShipped;
            }
            else if (stateFlag == ApprovedStateFlag)
            {
                switch (stateType)
                {
                    case DesignedState:
                    case TreatmentDesignedState:
                        state = CaseState.PreparationsDesignApproved;
                        break;
                    case ReadyForManufacturingState:
                        state = CaseState.PreparationsDesignApproved;
                        break;
                    default:
                        state = CaseState.AcceptedByManufacturer;
                        break;
                }
            }
            else if (stateType == ReadyForManufacturingState)
            {
                state = CaseState.PreparationsDesignApproved;
            }
            else if (stateFlag == RejectedStateFlag)
            {
                switch (stateType)
                {
                    case DesignedState:
                    case TreatmentDesignedState:
                        state = CaseState.PreparationsDesignRejected;
                        break;
                    default:
                        state = CaseState.DeclinedByManufacturer;
                        break;
                }
            }
            else if (stateType == DesignedState || stateType == TreatmentDesignedState)
            {
                // PreparationsDesigned is the lab-side counterpart of the clinic's
                // PreparationsDesignReceived, and GetCaseStateAfterApproveReject depends on that
                // difference.
                state = CaseState.PreparationsDesigned;
            }
            else
            {
                // Both the named flags and the default give ReceivedForDesign.
                switch (stateFlag)
                {
                    case ReceivedStateFlag:
                    case SentStateFlag:
                        state = CaseState.ReceivedForDesign;
                        break;
                    default:
                        state = CaseState.ReceivedForDesign;
                        break;
                }
            }

            return state;
        }

        /// <summary>
        /// Each role has two source states that change. ReceivedForDesign becomes Accepted or
        /// DeclinedByManufacturer, and the design state becomes PreparationsDesignApproved or
        /// PreparationsDesignRejected. The clinic's design state is PreparationsDesignReceived and
        /// the lab's is PreparationsDesigned. Example: lab, Approved, PreparationsDesigned gives
        /// PreparationsDesignApproved, while the clinic with that same input keeps
        /// PreparationsDesigned.
        /// </summary>
        public static CaseState GetCaseStateAfterApproveReject(bool isClinic, Status status, CaseState orderState)
        {
            if (isClinic)
            {
                switch (status)
                {
                    case Status.Approved:
                        switch (orderState)
                        {
                            case CaseState.ReceivedForDesign:
                                return CaseState.AcceptedByManufacturer;
                            case CaseState.PreparationsDesignReceived:
                                return CaseState.PreparationsDesignApproved;
                        }

                        // An unmatched orderState breaks out of the switch and reaches the final
                        // return unchanged.
                        break;
                    case Status.Rejected:
                        switch (orderState)
                        {
                            case CaseState.ReceivedForDesign:
                                return CaseState.DeclinedByManufacturer;
                            case CaseState.PreparationsDesignReceived:
                                return CaseState.PreparationsDesignRejected;
                        }

                        break;
                }
            }
            else
            {
                switch (status)
                {
                    case Status.Approved:
                        switch (orderState)
                        {
                            case CaseState.ReceivedForDesign:
                                return CaseState.AcceptedByManufacturer;
                            case CaseState.PreparationsDesigned:
                                return CaseState.PreparationsDesignApproved;
                        }

                        break;
                    case Status.Rejected:
                        switch (orderState)
                        {
                            case CaseState.ReceivedForDesign:
                                return CaseState.DeclinedByManufacturer;
                            case CaseState.PreparationsDesigned:
                                return CaseState.PreparationsDesignRejected;
                        }

                        break;
                }
            }

            // Pending or Undefined status, and any state outside the pairs above, return the input
            // unchanged.
            return orderState;
        }
    }
}
