/*
 * Pairs a site id with a dongle number.
 */
namespace LanlaZa.Communicate.UserService.Dto
{
	using System;

	[Obsolete]
	public class Dongle
	{
		/// <summary>
		/// Nullable, so the number can be absent.
		/// </summary>
		public Int64? DongleNumber { get; set; }

		public String SiteId { get; set; }
	}
}
