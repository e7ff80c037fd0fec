/*
 * Identifies a case origin by country code and version, with value equality that ignores the
 * code's letter case: ("dk", 2) equals ("DK", 2) but not ("DK", 3). The hash code follows the same
 * rules, so the type works as the region cache's dictionary key.
 */
using System;

namespace LanlaZa.Communicate.RegionalServiceDiscoveryClient.RegionResolution
{
    public class CaseOrigin
    {
        public readonly string CountryCode;
        public readonly int Version;

        public CaseOrigin(string countryCode, int version)
        {
            CountryCode = countryCode;
            Version = version;
        }

        public override bool Equals(object obj)
        {
            return obj is CaseOrigin origin &&
                   CountryCode.Equals(origin.CountryCode, StringComparison.OrdinalIgnoreCase) &&
                   Version == origin.Version;
        }

        public override int GetHashCode()
        {
            int hashCode = 1713170831;
            hashCode = hashCode * -1521134295 + StringComparer.OrdinalIgnoreCase.GetHashCode(CountryCode);
            hashCode = hashCode * -1521134295 + Version.GetHashCode();
            return hashCode;
        }
    }
}
