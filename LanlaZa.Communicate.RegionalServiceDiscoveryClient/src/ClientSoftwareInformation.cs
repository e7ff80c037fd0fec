namespace LanlaZa.Communicate.RegionalServiceDiscoveryClient
{
    /// <summary>
    /// Class for holding data that should be sent to the ServiceDiscoveryApi as a header with every request.
    /// Ultimately used to provide information on what applications are using the service.
    /// </summary>
    public class ClientSoftwareInformation
    {
        public readonly string ShortName;
        public readonly string Version;
        public readonly string InstallId;

        /// <summary>
        /// Every value is sent as a request header on each call, so none should be null.
        /// </summary>
        public ClientSoftwareInformation(string shortName, string version, string installationId)
        {
            ShortName = shortName;
            Version = version;
            InstallId = installationId;
        }
    }
}
