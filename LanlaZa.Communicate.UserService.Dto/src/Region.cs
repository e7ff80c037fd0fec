/*
 * Describes a named region with its URL and the servers it lists.
 */
namespace LanlaZa.Communicate.UserService.Dto
{
	using System;
	using System.Collections.Generic;

	[Obsolete]
	public class Region
	{
		public Guid Id { get; set; }

		public String RegionName { get; set; }

		public String Url { get; set; }

		/// <summary>
		/// Not initialised here, so it stays null until assigned.
		/// </summary>
		public List<Server> Servers { get; set; }
	}
}
