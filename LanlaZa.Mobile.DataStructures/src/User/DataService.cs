/*
 * Serializable record of a data service's region id, identity region id and URI.
 */
using System;

namespace LanlaZa.Mobile.DataStructures.User
{
    [Serializable]
    public class DataService
    {
        public Guid RegionId { get; set; }
        public string IdentityRegionId { get; set; }

        public string Uri { get; set; }

    }
}
