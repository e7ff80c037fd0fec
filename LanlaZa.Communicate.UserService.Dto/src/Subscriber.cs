/*
 * Pairs an account id with a recipient endpoint, both held as plain strings.
 */
namespace LanlaZa.Communicate.UserService.Dto
{
	using System;

	[Obsolete]
	public class Subscriber
	{
		public String AccountId { get; set; }
		public String RecipientEndpoint { get; set; }
	}
}
