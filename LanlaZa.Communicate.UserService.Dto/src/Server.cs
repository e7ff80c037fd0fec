/*
 * Identifies a server by Guid, with its Uri and a free-text service type.
 */
namespace LanlaZa.Communicate.UserService.Dto
{
	using System;

	[Obsolete]
	public class Server
	{
		public Guid Id { get; set; }

		public Uri Uri { get; set; }

		public String ServiceType { get; set; }
	}
}
