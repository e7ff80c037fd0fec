namespace LanlaZa.Communicate.UserService.Dto
{
	using System;

	/// <summary>
	/// Base of the user variants the user service exchanges.
	/// </summary>
	[Obsolete]
	public class User
	{
	}
}
