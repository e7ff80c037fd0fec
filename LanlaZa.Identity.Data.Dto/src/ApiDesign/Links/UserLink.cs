/*
 * A Link whose relation is fixed to "user"; only the address and the optional title vary.
 */
namespace LanlaZa.Identity.Data.Dto.ApiDesign.Links
{
    public class UserLink : Link
    {
        public const string Relation = "user";

        public UserLink(string href, string title = null) : base(Relation, href, title)
        {
        }
    }

}
