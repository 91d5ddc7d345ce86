/*
 * Exception type for controller failures that carries only a message.
 */
using System;


namespace Net2ParkingClient.Controller
{
    public class Net2ControllerException : Exception
    {
        public Net2ControllerException(String msg)
            : base(msg)
        {
        }
    }
}
