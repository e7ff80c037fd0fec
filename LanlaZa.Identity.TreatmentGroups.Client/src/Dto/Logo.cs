namespace LanlaZa.Identity.TreatmentGroups.Dto
{
    /// <summary>
    /// A treatment group's logo image as raw bytes.
    /// </summary>
    public class Logo
    {
        public byte[] Content { get; set; }
    }
}
