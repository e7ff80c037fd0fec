/*
 * Adds no members to User, so only the type itself differs.
 */
namespace LanlaZa.Communicate.UserService.Dto
{
	using System;

	[Obsolete]
	public class RestrictedUser : User
	{
	}
}
