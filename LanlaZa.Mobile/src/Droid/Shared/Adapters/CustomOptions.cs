namespace LanlaZa.Mobile.Droid.Shared.Adapters
{
    /// <summary>
    /// The choices an options list or dialog offers.
    /// </summary>
    public enum CustomOptions
    {
        Cutoffs,
        Help,
        TakePhoto,
        ImportPhoto
    }

    /// <summary>
    /// Told which option of a CustomOptionsAdapter was chosen.
    /// </summary>
    public interface ICustomOptionClickListener
    {
        void OnOptionItemClick(CustomOptions optionType);
    }
}
