using System.Collections.Generic;

namespace Net2ParkingClient.Model
{
    /// <summary>
    /// The devices that lead into the areas of one access level.
    /// </summary>
    public class AccessLevelDeviceRecords
    {
        private int m_AccessLevelId;
        private List<TimeZoneDeviceRecord> m_DeviceRecords = new List<TimeZoneDeviceRecord>();

        public AccessLevelDeviceRecords(int accessLevelId)
        {
            m_AccessLevelId = accessLevelId;
        }

        public int AccessLevelId { get { return m_AccessLevelId; } }
        /// <summary>
        /// This is the live list, not a copy, so changes made by callers show here.
        /// </summary>
        public List<TimeZoneDeviceRecord> DeviceRecords { get { return m_DeviceRecords; } }

        /// <summary>
        /// Records stay in the order added, and adding the same record twice lists it twice.
        /// </summary>
        public void AddTimeZoneDevRec(TimeZoneDeviceRecord record)
        {
            m_DeviceRecords.Add(record);
        }
    } //End class AccessLevelDeviceRecords
} //End namespace Net2ParkingClient.Model
