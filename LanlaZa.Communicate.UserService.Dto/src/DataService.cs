/*
 * Holds a service's URI, region ids and service type, all as unchecked strings.
 */
namespace LanlaZa.Communicate.UserService.Dto
{
	using System;

	[Obsolete]
	public class DataService
	{
		public String Uri { get; set; }

		public String RegionId { get; set; }

		public String IdentityRegionId { get; set; }

		public String ServiceType { get; set; }
	}
}
