/*
 * Links a third-party id to a token, both held as plain strings.
 */
namespace LanlaZa.Communicate.UserService.Dto
{
	using System;

	[Obsolete]
	public class ThirdPartyPairing
	{
		public String Token { get; set; }
		public String ThirdPartyId { get; set; }
	}
}
