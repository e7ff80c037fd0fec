/*
 * Extends User with a Password held as a plain string, with no hashing here.
 */
namespace LanlaZa.Communicate.UserService.Dto
{
	using System;

	[Obsolete]
	public class RegistrationUser : User
	{
		public String Password { get; set; }
	}
}
