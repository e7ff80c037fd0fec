/*
 * A Link whose relation is fixed to "first"; only the address and the optional title vary.
 */
namespace LanlaZa.Identity.Data.Dto.ApiDesign.Links
{
    public class FirstLink : Link
    {
        public const string Relation = "first";

        public FirstLink(string href, string title = null) : base(Relation, href, title)
        {
        }
    }
}
