/*
 * Holds a logo link and an availability flag that nothing here ties to Href.
 */
namespace LanlaZa.Communicate.UserService.Dto
{
	using System;

	[Obsolete]
	public class Logo
	{
		public Uri Href { get; set; }

		public Boolean IsAvailable { get; set; }
	}
}
