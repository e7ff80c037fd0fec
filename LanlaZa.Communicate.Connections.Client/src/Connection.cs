using System;

namespace LanlaZa.Communicate.Connections.Client
{
    /// <summary>
    /// A treatment group's link to a partner; Recipient is the partner treatment group's id.
    /// </summary>
    public class Connection
    {
        public Guid Recipient { get; set; }
    }
}
