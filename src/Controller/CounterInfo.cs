/*
 * Holds one user's counter reading, with its current and maximum counts, their name, department
 * and access level, and the department allowance that goes with it. Every value is fixed by the
 * constructor and exposed read-only, so an instance is a snapshot and needs to be rebuilt to
 * reflect new counts.
 */
using Net2ParkingClient.Model;

namespace Net2ParkingClient.Controller
{
    internal class CounterInfo
    {
        private int m_UserId;
        public int UserId { get { return m_UserId; } }
        private int m_accessLevelId;
        public int AccessLevelId { get { return m_accessLevelId; } }
        private string m_firstName;
        public string FirstName { get {return m_firstName; }}
        private string m_DepartmentName;
        public string DepartmentName { get { return m_DepartmentName; } }
        private int m_Current;
        public int Current { get { return m_Current; } }
        private int m_Max;
        public int Max { get { return m_Max; } }

        public IDepartmentAllowance Allowance { get; private set; }

        /// <summary>
        /// No check ties current to max or rejects a null name or allowance; the values are stored
        /// exactly as given.
        /// </summary>
        public CounterInfo(int userId, string firstName, string departmentName, int accessLevelId, int current, int max, IDepartmentAllowance allowance)
        {
            m_UserId = userId;
            m_accessLevelId = accessLevelId;
            m_firstName = firstName;
            m_DepartmentName = departmentName;
            m_Current = current;
            m_Max = max;
            Allowance = allowance;
        }
    }
}
