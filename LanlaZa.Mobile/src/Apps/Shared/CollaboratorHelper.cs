/*
 * Turns a case's actors into a deduplicated collaborator list, and flattens that list into a
 * comma-separated name string or a list of logos.
 */
using System.Collections.Generic;
using System.Linq;
using LanlaZa.Mobile.Apps.Shared.Models;
using LanlaZa.Mobile.DataStructures.Case;
using LanlaZa.Mobile.DataStructures.User;

namespace LanlaZa.Mobile.Apps.Shared
{
    /// <summary>
    /// The other accounts taking part in a case, as the case list shows them: names and the logos
    /// of the user's connections.
    /// </summary>
    public static class CollaboratorHelper
    {
        public static List<Collaborator> GetCollaborators(Case order, User user)
        {
            // Drops the user's own account and company, then keeps the first actor per account in
            // Actors order; Logo is null when the user has no connections.
            return order.Actors
                .Where(actor => actor.AccountID != user.CompanyID && actor.AccountID != user.AccountID)
                .GroupBy(actor => actor.AccountID)
                .Select(group => group.First())
                .Select(actor => new Collaborator
                {
                    AccountID = actor.AccountID,
                    Name = actor.Name,
                    Email = actor.Email,
                    Logo = user.Connections?.FirstOrDefault(c => c.Id == actor.AccountID).Logo
                })
                .ToList();
        }

        public static string GetNames(List<Collaborator> collaborators)
        {
            // An empty list gives an empty string.
            return string.Join(", ", collaborators.Select(c => c.Name));
        }

        public static List<byte[]> GetImageSources(List<Collaborator> collaborators)
        {
            // Logos stay in collaborator order and may be null.
            return collaborators.Select(c => c.Logo).ToList();
        }
    }
}
