namespace LanlaZa.Communicate.Connections.Client
{
    /// <summary>
    /// Addresses of the connections service's endpoints, as its discovery document gives them.
    /// </summary>
    public class ConnectionApiDiscovery
    {
        public string ConnectionsEndpoint { get; set; }
    }
}
