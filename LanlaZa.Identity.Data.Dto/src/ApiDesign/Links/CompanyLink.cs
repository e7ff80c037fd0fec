/*
 * A Link whose relation is fixed to "company"; only the address and the optional title vary.
 */
namespace LanlaZa.Identity.Data.Dto.ApiDesign.Links
{
    public class CompanyLink : Link
    {
        public const string Relation = "company";

        public CompanyLink(string href, string title = null) : base(Relation, href, title)
        {
        }
    }

}
