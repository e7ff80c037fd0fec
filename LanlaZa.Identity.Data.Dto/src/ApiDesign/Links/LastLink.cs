/*
 * A Link whose relation is fixed to "last"; only the address and the optional title vary.
 */
namespace LanlaZa.Identity.Data.Dto.ApiDesign.Links
{
    public class LastLink : Link
    {
        public const string Relation = "last";

        public LastLink(string href, string title = null) : base(Relation, href, title)
        {
        }
    }
}
