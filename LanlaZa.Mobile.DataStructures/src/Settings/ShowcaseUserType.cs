namespace LanlaZa.Mobile.DataStructures.Settings
{
    /// <summary>
    /// Demo user the showcase sign-in asks for.
    /// </summary>
    public enum ShowcaseUserType
    {
        WahooAccelerated,
        My3Shape,
        ExternalOnly
    }
}
