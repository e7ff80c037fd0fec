namespace LanlaZa.Identity.Data.Dto
{
    /// <summary>
    /// A postal address; Country names the country it lies in.
    /// </summary>
    public class Address
    {
        public string Country { get; set; }
    }
}
