namespace Net2ParkingClient.Model
{
    /// <summary>
    /// Signatures with no arguments for connection change handlers.
    /// </summary>
    public delegate void ReconnectHandler();
    public delegate void DisconnectHandler();
}
