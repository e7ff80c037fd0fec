/*
 * A Link whose relation is fixed to "logo"; only the address and the optional title vary.
 */
namespace LanlaZa.Identity.Data.Dto.ApiDesign.Links
{
    public class CompanyLogoLink : Link
    {
        public const string Relation = "logo";

        public CompanyLogoLink(string href, string title = null) : base(Relation, href, title)
        {
        }
    }
}
