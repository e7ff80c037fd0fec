/*
 * Page number and page size as two plain integer properties.
 */
namespace LanlaZa.Identity.TreatmentGroups.Client.Models
{
    public class PaginationModel
    {
        public int Page { get; set; }

        public int PageSize { get; set; }
    }
}
