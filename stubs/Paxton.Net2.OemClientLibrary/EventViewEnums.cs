// Stand-in for the Net2 client library's event enums: only the values that the program logs.
namespace Paxton.Net2.OemClientLibrary.EventViewEnums
{
    public enum Net2EventTypes
    {
        et_ParkingDoorOpened
    }

    public enum Net2EventSubTypes
    {
        est_None
    }
}
