namespace LanlaZa.Communicate.Exceptions
{
    /// <summary>
    /// Defines all different exceptions relevant for the Communicate client
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// Indicates a low-level exception
        /// </summary>
        LowLevelException = 0,

        /// <summary>
        /// Indicates that an issue has occured while performing an authentication
        /// </summary>
        AuthenticationException = 1000,

        /// <summary>
        /// Indicates that an issue has occured while validating an entity (e.g. an invalid order id)
        /// </summary>
        EntityValidationException = 2000,

        /// <summary>
        /// Indicates that an error has occured when make a request to Communicate
        /// </summary>
        CommunicationException = 3000,

        /// <summary>
        /// Indicates that an Order was not found
        /// </summary>
        OrderNotFound = 4001,

        /// <summary>
        /// Indicates that a User has insufficient permissions to access an Order
        /// </summary>
        NoPermissionToAccessOrder = 4002,
    }
}
