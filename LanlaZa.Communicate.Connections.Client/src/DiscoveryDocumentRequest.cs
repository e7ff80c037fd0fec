/*
 * Holds a server base address and derives the discovery configuration endpoint from it.
 */
using System;

namespace LanlaZa.Communicate.Connections.Client
{
    public class DiscoveryDocumentRequest
    {
        public Uri Address { get; set; }

        public DiscoveryDocumentRequest(string address) : this(new Uri(address))
        { }
        
        public DiscoveryDocumentRequest(Uri address)
        {
            Address = address;
        }

        public Uri GetDiscoveryAddress()
        {
            return new Uri(Address, "api/.discover/api-configuration/v2");
        }
    }
}
