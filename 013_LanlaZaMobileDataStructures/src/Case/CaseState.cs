namespace LanlaZa.Mobile.DataStructures.Case
{
    /// <summary>
    /// Order state shown for a case. Undefined (0) means not recognised.
    /// </summary>
    public enum CaseState
    {
        Undefined,
        Unknown = Undefined,
        NewCase,
        Draft,
        SentForDesign,
        SentFromClinic,
        ReceivedForDesign,
        Received,
        AcceptedByManufacturer,
        DeclinedByManufacturer,
        ConnectToClinic,
        InProgressPartSaveCase,
        InProduction,
        PreparationsDesigned,
        PreparationsDesignReceived,
        PreparationsDesignApproved,
        PreparationsDesignRejected,
        OrderHasBeenShipped,
        Delivered,
        InCutoff,
        Cancelled,
        Deactivated
    }
}
