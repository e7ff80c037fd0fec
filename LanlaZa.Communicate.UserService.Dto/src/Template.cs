/*
 * Holds a template's title, body and version, with its owner name and user id.
 */
namespace LanlaZa.Communicate.UserService.Dto
{
	using System;

	[Obsolete]
	public class Template
	{
		public Guid Id { get; set; }
		public Guid UserId { get; set; }
		public Guid TemplateId { get; set; }
		public String Title { get; set; }
		public String TemplateBody { get; set; }
		/// <summary>
		/// Defaults to 0 when never set.
		/// </summary>
		public Int32 VersionNumber { get; set; }
		public String OwnerName { get; set; }
	}
}
