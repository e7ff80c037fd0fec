/*
 * Patient identity as first and last name, external id and reference number.
 */
namespace LanlaZa.Communicate.MetaDataService.Dto
{
    public class Patient
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string ExternalId { get; set; }
        public string PatientRefNo { get; set; }
    }
}
