/*
 * Wraps one Net2XS connection and turns the operations the parking client needs into calls and SQL
 * queries against it. Connect replaces any earlier connection with a new instance and hands it the
 * disconnect and reconnect handlers gathered so far. The query, user and door methods use that
 * instance without a null check, so Connect has to run first. Counters are user records whose
 * surname is '_counter', optionally limited to the ids in m_CounterIds, which the constructor
 * fills from settings and SetUserNames can replace. Device queries build one record per reader
 * serial number, which GetDeviceRecordsByAccessLevel then clones, stamps with time zones and
 * filters by the areas an access level reaches.
 */
using System;
using System.Collections.Generic;
using Paxton.Net2.OemClientLibrary;
using EventViewEnums = Paxton.Net2.OemClientLibrary.EventViewEnums;
using System.Windows.Forms;
using System.Data;
using log4net;
using Net2ParkingClient.Model;


namespace Net2ParkingClient.Controller
{
    // wraps library class
    // executes actions 
    internal class Net2Controller
    {
        private Net2XS m_Net2 = null;

        private static readonly ILog m_Logger = LogManager.GetLogger(typeof(Net2Controller));

        /// <summary>
        /// Ids of the counter users to show; an empty list means no filter.
        /// </summary>
        private List<int> m_CounterIds;
        /// <summary>
        /// Area id that SetDeviceRecordUsage treats specially. Ids below it count as ordinary
        /// areas, and a gateway with this id on one side keeps the direction flags its record
        /// already has.
        /// </summary>
        private static int OUTSIDE_WORLD_AREA_ID = 1000000;

        /// <summary>
        /// Handed on to the Net2XS of each Connect.
        /// </summary>
        private DisconnectHandler m_DisconnectHandler;
        /// <summary>
        /// Delegates are immutable, so Connect passes the combination as it stands at that moment.
        /// Handlers added later only reach the instance created by the next Connect.
        /// </summary>
        private ReconnectHandler m_ReconnectHandler;

        public Net2Controller()
        {
            InitCounterIds();
        }

        public string MinNet2Version
        {
            get
            {
                return Net2XS.BinVersionToStr(Net2XS.MIN_VERSION);
            }
        }

        public bool IsConnected
        {
            get
            {
                // False before any Connect and after Disconnect, since both leave no instance.
                if (m_Net2 == null)
                {
                    return false;
                }
                return m_Net2.IsConnected;
            }
        }

        public Dictionary<Int32, String> Connect(String host)
        {
            // Any earlier connection is disposed first, so repeated calls do not leave two
            // instances open.
            Disconnect();
            m_Net2 = new Net2XS();
            m_Net2.AddDisconnectHandler(m_DisconnectHandler);
            m_Net2.AddReconnectHandler(m_ReconnectHandler);

            return m_Net2.Connect(host);
        }

        public void AddDisconnectHandler(DisconnectHandler handler)
        {
            m_DisconnectHandler += handler;
        }

        public void AddReconnectHandler(ReconnectHandler handler)
        {
            m_ReconnectHandler += handler;
        }

        public void Disconnect()
        {
            if (m_Net2 != null)
            {
                m_Net2.Dispose();
                m_Net2 = null;
            }
        }

        public bool Authenticate(int userId, String password)
        {
            try
            {
                // Only Net2XSException is turned into false; other exceptions reach the caller.
                m_Net2.Authenticate(userId, password);
            }
            catch (Net2XSException)
            {
                return false;
            }
            return true;
        }

        public bool CheckNet2Version()
        {
            try
            {
                // provoke an exception if version is not valid or 
                // there is a connection error
                m_Net2.Init();
            }
            catch (Net2XSException e)
            {
                m_Logger.Error(e.Message);
                return false;
            }
            return true;
        }


        public int GetReaderIdByReaderName(String readerName)
        {
            // Quotes in the name are doubled, so North's Gate becomes 'North''s Gate' inside the
            // literal. Only readers on subaddress 1 or 2 are searched.
            String sql = String.Format("SELECT PeripheralId FROM PeripheralNames WHERE PeripheralName ='{0}' AND SubAddress in (1,2)", EscapeSqlString(readerName));

            DataSet dataSet = m_Net2.QueryDb(sql);

            if (false == DataSetReader.IsValid(dataSet))
            {
                throw new Net2ControllerException(m_Net2.GetLastErrorMessage());
            }

            // Takes the first matching peripheral id; 0 means no reader has that name.
            if (dataSet.Tables[0].Rows.Count > 0)
            {
                return DataSetReader.GetIntField(dataSet.Tables[0].Rows[0], 0, 0);
            }

            return 0;
        }




        public void SetUserNames(String[] allNames)
        {
            // Counter users are looked up by first name among records with the surname '_counter'.
            String sql = "select UserID from UsersEx where Surname='_counter' and FirstName='{0}'";
            // The list is cleared only when the first name matches, so if no name matches, the
            // previous filter, such as the one read from settings, stays in place. For example,
            // with names A and B where only B exists, the list becomes just B's id.
            bool isFirst = true;
            foreach (String name in allNames)
            {
                String usersSql = String.Format(sql, EscapeSqlString(name));
                DataSet dataSet = m_Net2.QueryDb(usersSql);
                if (false == DataSetReader.IsValid(dataSet))
                {
                    throw new Net2ControllerException(m_Net2.GetLastErrorMessage());
                }
                if (dataSet.Tables[0].Rows.Count > 0)
                {
                    // Only the first matching row counts, and a null id is added as -1.
                    int userId = DataSetReader.GetIntField(dataSet.Tables[0].Rows[0], 0, -1);
                    if (isFirst)
                    {
                        m_CounterIds.Clear();
                        isFirst = false;
                    }
                    m_CounterIds.Add(userId);
                }
            }
        }

        public List<CounterInfo> GetAllCounterInfo()
        {
            // Passing -1 means no single-user restriction, and ignoreFilter also drops the
            // m_CounterIds restriction.
            return ObtainCounterInfo(-1, true);
        }

        public List<CounterInfo> GetCounterInfo()
        {

            // Same query, but limited to m_CounterIds when that list is not empty.
            return ObtainCounterInfo(-1);
        }

        public CounterInfo GetCounterInfo(int userId)
        {
            // Null when the id is not a counter user or is excluded by m_CounterIds.
            List<CounterInfo> list = ObtainCounterInfo(userId);
            if (list.Count > 0)
            {
                return list[0];
            }
            return null;
        }



        public void SetCounter(int userId, int newCount)
        {
            // get user info
            IUserView user = m_Net2.GetUserRecord(userId, false);
            // The record read here supplies every other argument of ModifyUser below, so only the
            // field after the surname changes, and it carries the new count as text. A missing
            // user is logged and raised as Net2ControllerException.
            if (user == null)
            {
                m_Logger.ErrorFormat("User #{0} does not exist", userId);
                throw new Net2ControllerException("User does not exist");
            }


            // set counter value
            if (false == m_Net2.ModifyUser(userId, user.AccessLevelId, user.DepartmentId,
                 user.AntiPassbackUser, user.AlarmUser, user.FirstName, user.MiddleName,
                 user.Surname, newCount.ToString(), user.Extension, user.PIN, user.ActivationDate,
                 user.Active, user.Fax, user.ExpiryDate))
            {
                throw new Net2ControllerException("Failed to set current counter value: "
                    + m_Net2.GetLastErrorMessage());
            }


            // log event
            if (false == m_Net2.AddEventRecord(EventViewEnums.Net2EventTypes.et_ParkingDoorOpened
                ,
                EventViewEnums.Net2EventSubTypes.est_None
                ,
                0,
                0,
                                m_Net2.CurrentOperatorId.ToString(),
                0,
                String.Format("Counter '{0}' set to {1} by '{2}'", user.FirstName,
                    newCount, m_Net2.CurrentOperatorName),
                0,
                0,
                0,
                0))
            {
                // A failed event record is only logged, because the counter has already been
                // changed by this point.
                m_Logger.Error("Error logging door event: " + m_Net2.GetLastErrorMessage());
            }
        }


        public AccessLevelDeviceRecords GetDeviceRecordsByAccessLevel(int accessLevelId
            , Dictionary<int, DeviceRecord> dictDevDict)
        {
            // Result for this access level, filled with the device records found to be in use.
            AccessLevelDeviceRecords acrecs = new AccessLevelDeviceRecords(accessLevelId);
            // Collects every area that the access level's rows reach; SetDeviceRecordUsage reads
            // it back.
            HashSet<int> hsAllAreaIds = new HashSet<int>();

            // Each row pairs a reader side (serial number and subaddress) with an area it leads
            // into and the time zone the access level grants there. Readers in the excluded
            // default modes are left out. The access level id is an int, so formatting it into the
            // SQL inserts no text from outside.
            String sql = String.Format(
                @"SELECT b.SerialNumber, b.SubAddress, c.ToAreaId, g.TimeZoneId "
                + @"FROM PeripheralNames b "
                + @"INNER JOIN AreaGateways c ON b.PeripheralId=c.PeripheralId "
                + @"INNER JOIN ReaderConfiguration e ON e.PeripheralId=b.PeripheralID AND e.DefaultModeId <> 0 AND e.DefaultModeId <> 4 "
                + @"AND e.DefaultModeId <> 10 AND e.DefaultModeId <> 11 "
                + @"INNER JOIN AccessLevelMembers g ON  g.AccessLevelId = {0} AND g.AreaId=c.ToAreaId "
                + @"ORDER BY b.SerialNumber, b.SubAddress",
                accessLevelId);

            DataSet dataSet = m_Net2.QueryDb(sql);

            if (false == DataSetReader.IsValid(dataSet))
            {
                throw new Exception("Failed to read DeviceRecords by AccessLevel: " + m_Net2.LastErrorMessage);
            }

            // Holds one record per serial number, so both reader sides of a door update the same
            // entry.
            Dictionary<int, TimeZoneDeviceRecord> dictTimeZoneDeviceRecords = new Dictionary<int, TimeZoneDeviceRecord>();
            TimeZoneDeviceRecord deviceRecord = null;


            foreach (DataRow dataRow in dataSet.Tables[0].Rows)
            {
                int address = DataSetReader.GetIntField(dataRow, 0, 0);
                // Serial numbers missing from dictDevDict are skipped, and their area ids are not
                // collected either.
                if (dictDevDict.ContainsKey(address))
                {
                    //create and save unique TimeZoneDeviceRecord
                    if (dictTimeZoneDeviceRecords.ContainsKey(address))
                    {
                        deviceRecord = dictTimeZoneDeviceRecords[address];
                    }
                    else
                    {
                        deviceRecord = TimeZoneDeviceRecord.GetClone(dictDevDict[address]);
                        dictTimeZoneDeviceRecords.Add(address, deviceRecord);
                    }

                    
                    int subAddress = DataSetReader.GetIntField(dataRow, 1, 0);
                    hsAllAreaIds.Add(DataSetReader.GetIntField(dataRow, 2, -1));
                    int timeZoneId = DataSetReader.GetIntField(dataRow, 3, 0);

                    // Subaddress 1 rows set the to-side time zone, and any other subaddress sets
                    // the from side. If one side has several rows, the last one in query order
                    // wins.
                    if (subAddress == 1)
                        deviceRecord.ToTimeZoneId = timeZoneId;
                    else
                        deviceRecord.FromTimeZoneId = timeZoneId;
                }
            }


            //filter timezones and devices

            foreach (KeyValuePair<Int32, TimeZoneDeviceRecord> kv in dictTimeZoneDeviceRecords)
            {
                // Records with neither direction in use are dropped, and the call also rewrites
                // both direction flags on each record.
                if (SetDeviceRecordUsage(kv.Value, hsAllAreaIds))
                    acrecs.AddTimeZoneDevRec(kv.Value);
            }
            

            return acrecs;
        }

        /// <summary>
        /// Decides which directions of a device the access level covers and writes the answers into
        /// dr. A direction counts when its area id is an ordinary area, from 0 up to but not
        /// including OUTSIDE_WORLD_AREA_ID, and is in hsAllAreaIds. When one side is
        /// OUTSIDE_WORLD_AREA_ID and the other side's area is in the set, both flags instead keep
        /// the values dr already carries, because the two conditions below are the same test.
        /// </summary>
        private bool SetDeviceRecordUsage(DeviceRecord dr, HashSet<int> hsAllAreaIds)
        {
            bool toIsUsed = (dr.ToAreaId >= 0 && dr.ToAreaId < OUTSIDE_WORLD_AREA_ID
                && hsAllAreaIds.Contains(dr.ToAreaId));

            bool fromIsUsed = (dr.FromAreaId >= 0 && dr.FromAreaId < OUTSIDE_WORLD_AREA_ID
                && hsAllAreaIds.Contains(dr.FromAreaId));

            // For example, with ToAreaId 5, FromAreaId 1000000 and set {5}, toIsUsed starts true
            // and fromIsUsed false. Both are then replaced by dr's existing ToDirectionIsUsed and
            // FromDirectionIsUsed.
            if ((hsAllAreaIds.Contains(dr.ToAreaId) && dr.FromAreaId == OUTSIDE_WORLD_AREA_ID)
                || (hsAllAreaIds.Contains(dr.FromAreaId) && dr.ToAreaId == OUTSIDE_WORLD_AREA_ID))
            {
                toIsUsed = dr.ToDirectionIsUsed;
            }

            if ((hsAllAreaIds.Contains(dr.FromAreaId) && dr.ToAreaId == OUTSIDE_WORLD_AREA_ID)
                || (hsAllAreaIds.Contains(dr.ToAreaId) && dr.FromAreaId == OUTSIDE_WORLD_AREA_ID))
            {
                fromIsUsed = dr.FromDirectionIsUsed;
            }

            dr.ToDirectionIsUsed = toIsUsed;
            dr.FromDirectionIsUsed = fromIsUsed;

            return fromIsUsed || toIsUsed;
        }

        public Dictionary<Int32, DeviceRecord> GetDeviceRecords()
        {
            Dictionary<int, DeviceRecord> dictDevDict = new Dictionary<int, DeviceRecord>();

            // Each row is one reader side: the reader's area row, its serial number and
            // subaddress, the gateway's target area, reader type and mode, and the target area's
            // name. The outer join leaves that name null when AreasEx has no entry. Ordering by
            // serial number and then subaddress puts subaddress 1 ahead of the other side of the
            // same door.
            String sql = @"SELECT a.AreaId as ReaderId, a.AreaName as ReaderName, b.SerialNumber, b.SubAddress, c.ToAreaId, e.ReaderTypeId, e.DefaultModeId, f.AreaName" +
                    @" FROM Areas a INNER JOIN PeripheralNames b ON a.AreaId=b.PeripheralId INNER JOIN AreaGateways c ON b.PeripheralId=c.PeripheralId" +
                    @" INNER JOIN ReaderConfiguration e ON e.PeripheralId=b.PeripheralID LEFT OUTER JOIN AreasEx f ON c.ToAreaId = f.AreaId ORDER BY serialnumber,subaddress";

            DataSet dataSet = m_Net2.QueryDb(sql);

            if (false == DataSetReader.IsValid(dataSet))
            {
                throw new Net2XSException("Failed to fetch devices");
            }

            DeviceRecord deviceRecord = null;
            // now fetch all doornames
            Dictionary<Int32, String> dictDoorNames = GetDoorNames();

            String doorName = "";

            foreach (DataRow dataRow in dataSet.Tables[0].Rows)
            {
                int readerId = DataSetReader.GetIntField(dataRow, 0, 0);
                String readerName = DataSetReader.GetStringField(dataRow, 1);


                int address = DataSetReader.GetIntField(dataRow, 2, 0);
                int subAddress = DataSetReader.GetIntField(dataRow, 3, 0);
                int toAreaId = DataSetReader.GetIntField(dataRow, 4, 0);
                int readerType = DataSetReader.GetIntField(dataRow, 5, 0);
                int readerMode = DataSetReader.GetIntField(dataRow, 6, 0);
                String toAreaName = DataSetReader.GetStringField(dataRow, 7);

                // Door names are keyed by serial number, and a serial without one gets a
                // placeholder.
                if (dictDoorNames.ContainsKey(address))
                {
                    doorName = dictDoorNames[address];
                }
                else
                {
                    doorName = "** UNKNOWN DOORNAME **";
                }


                // Subaddress 1 creates the record for a serial number, and any other subaddress
                // completes that record. This relies on the ordering above and on a subaddress 1
                // row existing for the serial; otherwise the lookup throws KeyNotFoundException. A
                // second subaddress 1 row for the same serial makes Add throw.
                if (subAddress == 1)
                {
                    deviceRecord = new DeviceRecord(address, doorName);
                    deviceRecord.SetToArea(readerId, toAreaId, readerType, readerMode, readerName, toAreaName);
                    dictDevDict.Add(address, deviceRecord);
                }
                else
                {
                    deviceRecord = dictDevDict[address];
                    deviceRecord.SetFromArea(readerId, toAreaId, readerType, readerMode, readerName, toAreaName);
                }
            }


            return dictDevDict;
        }

        private Dictionary<int, String> GetDoorNames()
        {


            // now fetch all doornames
            String sql = "SELECT SerialNumber, PeripheralName FROM PeripheralNames WHERE SubAddress = 0";

            DataSet dataSetDoorNames = m_Net2.QueryDb(sql);

            if (false == DataSetReader.IsValid(dataSetDoorNames))
            {
                throw new Net2XSException("Failed to fetch Doornames");
            }

            Dictionary<Int32, String> dictDoorNames = new Dictionary<int, string>();

            foreach (DataRow dataRow in dataSetDoorNames.Tables[0].Rows)
            {
                int address = DataSetReader.GetIntField(dataRow, 0, 0);
                string doorName = DataSetReader.GetStringField(dataRow, 1, "");

                // Add throws ArgumentException if two subaddress 0 rows share a serial number.
                dictDoorNames.Add(address, doorName);
            }

            return dictDoorNames;
        }

        public void OpenDoor(int address, bool isEntry, String counterName)
        {
            try
            {
                // Library failures are rethrown as Net2ControllerException with the same message.
                m_Net2.OpenDoor(address);
            }
            catch (Net2XSException e)
            {
                throw new Net2ControllerException(e.Message);
            }

            // log event
            try
            {
                // The door is already open at this point, so any logging failure, whether returned
                // as false or thrown, is only logged.
                short eventSubType;
                String msg;
                if (isEntry)
                {
                    // Subtype 1 goes with the manual entry message and 2 with the manual exit
                    // message, and the door address is stored in the event record.
                    eventSubType = 1;

                    msg = String.Format("Manual entry '{0}' by '{1}'",
                        counterName, m_Net2.CurrentOperatorName);
                }
                else
                {
                    eventSubType = 2;
                    msg = String.Format("Manual exit '{0}' by '{1}'",
                        counterName, m_Net2.CurrentOperatorName);
                }

                if (false == m_Net2.AddEventRecord(
                    EventViewEnums.Net2EventTypes.et_ParkingDoorOpened, 
                    EventViewEnums.Net2EventSubTypes.est_None, 
                    address, 
                    eventSubType,
                    m_Net2.CurrentOperatorId.ToString(), 
                    0, 
                    msg, 
                    0, 
                    0, 
                    0, 
                    0))

                {
                    m_Logger.Error("Error logging door event: " + m_Net2.GetLastErrorMessage());
                }
            }
            catch (Net2XSException e)
            {
                m_Logger.Error("Error logging door event: " + e.Message);
            }

        }

        public bool UserHasControlRights()
        {
            try
            {
                // Reading the level can throw, and that is reported as no rights.
                int operatorLevel = m_Net2.CurrentOperatorLevel;
                m_Logger.DebugFormat("CurrentOperatorLevel: {0}", operatorLevel);
                // operator level = ADMINISTRATOR
                return (operatorLevel == 0);
            }
            catch (Net2XSException e)
            {
                m_Logger.Error(e.Message);
                return false;
            }
        }

        // obtains counter information
        private List<CounterInfo> ObtainCounterInfo(int userId, bool ignoreFilter = false)
        {
            // A userId below 0 means all counters; otherwise the query is narrowed to that one id.
            List<CounterInfo> list = new List<CounterInfo>();


            // Counter users are active records, or inactive ones that carry the marker in
            // Field1_100. The access level id is joined in by access level name.
            String sql = "select a.UserID, a.FirstName, a.DepartmentName, a.Telephone, a.Fax, b.AccessLevelID from UsersEx a " +
                "inner join AccessLevels b on a.AccessLevelName=b.AccessLevelName " +
                "where a.Surname='_counter'" +
                " AND(a.Active = 1 OR (a.Active = 0 AND a.Field1_100 = 'CntrUsr_Marker'))";

            if (userId >= 0)
            {
                sql += " and a.UserID=" + userId;
            }

            // The id filter is appended unless ignoreFilter is set, so a single-user lookup also
            // returns nothing for ids outside m_CounterIds. For example, ids [3, 7] add " and
            // a.UserID in (3,7)".
            if (m_CounterIds.Count > 0 && !ignoreFilter)
            {
                sql += String.Format(" and a.UserID in ({0})", String.Join(",", m_CounterIds));
            }

            sql += " order by a.FirstName";

            DataSet dataSet = m_Net2.QueryDb(sql);

            if (false == DataSetReader.IsValid(dataSet))
            {
                throw new Net2ControllerException(m_Net2.GetLastErrorMessage());
            }


            foreach (DataRow dataRow in dataSet.Tables[0].Rows)
            {
                // A null id reads as -1 and aborts the whole call.
                int id = DataSetReader.GetIntField(dataRow, 0, -1);
                if (id < 0)
                {
                    // did not get correct user id
                    throw new Net2ControllerException("Encountered illegal counter user id");
                }
                // Each counter gets its own permissions from configuration, or the fallback entry.
                IDepartmentAllowance allowance = Configuration.CounterIDAllowanceConfigurationSection.Instance.GetDepartmentConfiguration(id);
                // Columns map to id, first name, department name and access level id. The
                // Telephone and Fax text is then parsed as ints, and non-numeric text gives 0.
                list.Add(new CounterInfo(
                    id,
                    DataSetReader.GetStringField(dataRow, 1, ""),
                    DataSetReader.GetStringField(dataRow, 2, ""),
                    DataSetReader.GetIntField(dataRow, 5, 0),
                    SafeStrToInt(DataSetReader.GetStringField(dataRow, 3, "")),
                    SafeStrToInt(DataSetReader.GetStringField(dataRow, 4, "")),
                    allowance));
            }


            return list;
        }

        // convert a string into an integer; returns 0 if input is invalid
        private int SafeStrToInt(String value)
        {
            try
            {
                // For example, "12" gives 12, while "", "abc", null or "99999999999" throw inside
                // Parse and give 0.
                return Int32.Parse(value);
            }
            catch (Exception)
            {
            }
            return 0;
        }

        // escape a value for use inside a quoted SQL string literal
        private static String EscapeSqlString(String value)
        {
            if (value == null)
            {
                return null;
            }
            // Doubling each quote keeps the value inside its literal, so "it's" becomes "it''s".
            // This only suits values placed between single quotes.
            return value.Replace("'", "''");
        }

        private void InitCounterIds()
        {
            m_CounterIds = new List<int>();
            // The setting is a comma-separated id list, and each piece is parsed on its own.
            String counterIds = Properties.Settings.Default.CounterIds.Trim();

            if (counterIds.Length > 0)
            {
                // check each id and eliminate invalid items
                foreach (String counterId in counterIds.Split(','))
                {
                    try
                    {
                        // Parse accepts surrounding spaces, so " 7" is kept. For example, "3, 7,x"
                        // yields 3 and 7 and logs x as invalid.
                        int id = Int32.Parse(counterId);
                        m_CounterIds.Add(id);
                        m_Logger.InfoFormat("Show counter with id #{0}", id);
                    }
                    catch
                    {
                        m_Logger.ErrorFormat("Encountered invalid id '{0}' in CounterIds definition: '{1}'",
                            counterId.Trim(), counterIds);
                    }
                }
            }
            // An empty list, from a blank setting or from only invalid pieces, means no filter.
            if (m_CounterIds.Count <= 0)
            {
                m_Logger.Info("Show all counters (no filter)");
            }
        }

        private String GetDeviceName(int address, short subAddress)
        {
            // Fallback name such as "#12:1", kept when the query fails, finds no row or returns a
            // null name.
            String deviceName = String.Format("#{0}:{1}", address, subAddress);

            // read Device's name
            String sql = "select PeripheralName from PeripheralNames where SerialNumber="
                + address + " and SubAddress=" + subAddress;
            DataSet dataSet = m_Net2.QueryDb(sql);
            if (DataSetReader.IsValid(dataSet) && dataSet.Tables[0].Rows.Count >= 1)
            {
                deviceName = DataSetReader.GetStringField(dataSet.Tables[0].Rows[0], 0, deviceName);
            }

            return deviceName;
        }
    }
}
