/*
 * A Link whose relation is fixed to "self"; only the address and the optional title vary.
 */
namespace LanlaZa.Identity.Data.Dto.ApiDesign.Links
{
    public class SelfLink : Link
    {
        public const string Relation = "self";

        public SelfLink(string href, string title = null) : base(Relation, href, title)
        {
        }
    }
}
