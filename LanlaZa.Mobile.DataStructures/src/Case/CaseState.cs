namespace LanlaZa.Mobile.DataStructures.Case
{
    /// <summary>
    /// Order state shown for a case. Undefined (0) means not recognised. The case service's states
    /// (as HttpHandling converts them) and the names the app's screens give them are one set: a new
    /// case is a Draft, sent for design is SentFromClinic, received for design is Received, accepted
    /// by the manufacturer is InProduction, declined by it is Cancelled, shipped is Delivered.
    /// </summary>
    public enum CaseState
    {
        Undefined,
        Unknown = Undefined,
        NewCase,
        Draft = NewCase,
        SentForDesign,
        SentFromClinic = SentForDesign,
        ReceivedForDesign,
        Received = ReceivedForDesign,
        AcceptedByManufacturer,
        InProduction = AcceptedByManufacturer,
        DeclinedByManufacturer,
        Cancelled = DeclinedByManufacturer,
        ConnectToClinic,
        InProgressPartSaveCase,
        PreparationsDesigned,
        PreparationsDesignReceived,
        PreparationsDesignApproved,
        PreparationsDesignRejected,
        OrderHasBeenShipped,
        Delivered = OrderHasBeenShipped,
        InCutoff,
        Deactivated
    }
}
