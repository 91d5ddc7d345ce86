using System;

namespace Net2ParkingClient.Model
{
    /// <summary>
    /// A door controller and the areas its two readers lead into: the to direction is the reader
    /// at sub-address 1, the from direction the other. An area id of -1 means no reader is set.
    /// </summary>
    public class DeviceRecord
    {
        private int m_Address;
        private string m_DoorName;
        private int m_ToAreaId = -1;
        private int m_FromAreaId = -1;

        public DeviceRecord(int address, string doorName)
        {
            m_Address = address;
            m_DoorName = doorName;
        }

        protected DeviceRecord(DeviceRecord other)
        {
            m_Address = other.m_Address;
            m_DoorName = other.m_DoorName;
            m_ToAreaId = other.m_ToAreaId;
            m_FromAreaId = other.m_FromAreaId;
            ToDirectionIsUsed = other.ToDirectionIsUsed;
            FromDirectionIsUsed = other.FromDirectionIsUsed;
        }

        public int Address { get { return m_Address; } }
        public string DoorName { get { return m_DoorName; } }
        public int ToAreaId { get { return m_ToAreaId; } }
        public int FromAreaId { get { return m_FromAreaId; } }
        public bool ToDirectionIsUsed { get; set; }
        public bool FromDirectionIsUsed { get; set; }

        public void SetToArea(int readerId, int areaId, int readerType, int readerMode, String readerName, String areaName)
        {
            m_ToAreaId = areaId;
            ToDirectionIsUsed = IsUsableMode(readerMode);
        }

        public void SetFromArea(int readerId, int areaId, int readerType, int readerMode, String readerName, String areaName)
        {
            m_FromAreaId = areaId;
            FromDirectionIsUsed = IsUsableMode(readerMode);
        }

        // the reader modes that Net2Controller.GetDeviceRecordsByAccessLevel leaves out
        private static bool IsUsableMode(int readerMode)
        {
            return readerMode != 0 && readerMode != 4 && readerMode != 10 && readerMode != 11;
        }
    } //End class DeviceRecord

    /// <summary>
    /// A device as one access level uses it, with the time zone of each direction.
    /// </summary>
    public class TimeZoneDeviceRecord : DeviceRecord
    {
        private TimeZoneDeviceRecord(DeviceRecord other)
            : base(other)
        {
        }

        public int ToTimeZoneId { get; set; }
        public int FromTimeZoneId { get; set; }

        /// <summary>
        /// A copy, so that marking it leaves the shared record as it is.
        /// </summary>
        public static TimeZoneDeviceRecord GetClone(DeviceRecord record)
        {
            return new TimeZoneDeviceRecord(record);
        }
    } //End class TimeZoneDeviceRecord
} //End namespace Net2ParkingClient.Model
