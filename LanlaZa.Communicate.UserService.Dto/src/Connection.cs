/*
 * Describes a connection between an inviting user and a remote user, with an accepted flag and
 * each side's id, email, name and type.
 */
namespace LanlaZa.Communicate.UserService.Dto
{
	using System;

	[Obsolete]
	public class Connection
	{
		/// <summary>
		/// Every property is virtual, unlike the other types here, so a derived class can override
		/// any of them.
		/// </summary>
		public virtual Guid Id { get; set; }
		public virtual Boolean ConnectionAccepted { get; set; }
		public virtual Guid InviterUserId { get; set; }
		public virtual String InviterUserEmail { get; set; }
		public virtual String InviterUserName { get; set; }
		public virtual String InviterUserType { get; set; }
		public virtual Guid RemoteUserId { get; set; }
		public virtual String RemoteUserEmail { get; set; }
		public virtual String RemoteUserName { get; set; }
		public virtual String RemoteUserType { get; set; }
	}
}
