namespace Net2ParkingClient.Model
{
    /// <summary>
    /// Per-counter permissions; implemented by configuration entries, whose properties all default
    /// to true.
    /// </summary>
    internal interface IDepartmentAllowance
    {
        /// <summary>
        /// Determines if changing of the counter number should be allowed or not
        /// </summary>
        /// <returns>True if allowed</returns>
        bool AllowCounterChange { get; }

        /// <summary>
        /// Determines if entering should be allowed or not
        /// </summary>
        /// <returns>True if allowed</returns>
        bool AllowEnter { get; }

        /// <summary>
        /// Determines if exiting should be allowed or not
        /// </summary>
        /// <returns>True if allowed</returns>
        bool AllowExit { get; }
    }
}
