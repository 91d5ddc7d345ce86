/*
 * Wraps a single OemClient session with a Net2 server and serializes every call to that client on
 * one lock. Callers must call Connect to create the client and load the operator list, then
 * Authenticate to log on, and only then Init to check that the server and SDK versions are
 * compatible. Every guarded call throws until Authenticate has succeeded. Disconnect and reconnect
 * notifications from the client update the connected flag, replay the stored logon when the server
 * asks for it, and are forwarded to subscribers as DisconnectEvent and ReconnectEvent.
 */
using System;
using System.Collections.Generic;
using Paxton.Net2.OemClientLibrary;
using Paxton.Net2.OemClientLibrary.EventViewEnums;
using System.Data;
using System.Reflection;

namespace Net2ParkingClient.Model
{
    public delegate void ReconnectHandler();
    public delegate void DisconnectHandler();

    public class Net2XS
    {
        /// <summary>
        /// Versions are compared as major times 100 plus minor, the same encoding that
        /// GetServerNet2Version and VersionToBinVersion produce.
        /// </summary>
        public const int MIN_VERSION = 418; // Net2 4.18

        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(typeof(Net2XS));

        public event ReconnectHandler ReconnectEvent;
        public event DisconnectHandler DisconnectEvent;

        private OemClient m_Client = null;
        private string m_Host;
        private int m_Port = 8025;
        private int m_UserId;
        private string m_UserName = "unknown";
        private int m_CurrentOperatorLevel;
        private string m_Password;
        /// <summary>
        /// Only Authenticate and a session-keeping reconnect set this, so after Connect alone
        /// CheckClient still throws.
        /// </summary>
        private bool m_Connected;
        // Set by a successful logon and cleared by Dispose, so a reconnect that keeps the server's
        // session knows whether that session was authenticated.
        private bool m_Authenticated;
        /// <summary>
        /// Holds the full operator list from Connect, including the accounts Connect filters out,
        /// and is used to look up the logged-on operator's name.
        /// </summary>
        private Dictionary<int, string> m_Operators;

        /// <summary>
        /// Created once in the constructor and never replaced, so every client call and every
        /// handler subscription contends on the same lock.
        /// </summary>
        private object m_Padlock;

        private int net2Version;

        private int m_ClientVersion;

        public bool IsConnected { get { return m_Connected; } }

        public int CurrentOperatorLevel
        {
            // Returns -1 while disconnected, so a level read during an outage cannot be mistaken
            // for a valid one.
            get
            {
                if (!m_Connected)
                {
                    return -1;
                }
                return m_CurrentOperatorLevel;
            }
        }

        public int CurrentOperatorId { get { return m_UserId; } }

        public string CurrentOperatorName { get { return m_UserName; } }
      
        public Net2XS()
        {
            m_Client = null;
            m_Padlock = new object();
        }

        private void OnReconnectEvent()
        {
            if (ReconnectEvent != null)
            {
                ReconnectEvent();
            }
        }

        private void OnDisconnectEvent()
        {
            if (DisconnectEvent != null)
            {
                DisconnectEvent();
            }
        }

        private void CheckClient()
        {
            if (!m_Connected)
            {
                throw new Net2XSException("Failed to connect to the Net2 server");
            }
        }

        /// <summary>
        /// Disposes any previous client first, which also clears the connected and authenticated
        /// flags. If the server returns no operator list it returns null, and the new client stays
        /// in place but unauthenticated.
        /// </summary>
        public Dictionary<int, string> Connect(string host)
        {
            Dictionary<int, string> dict;

            m_Host = host;

            Dispose();

            lock (m_Padlock)
            {
                m_Client = new OemClient(host, m_Port);
                m_Client.Net2ServerReconnected += Net2ServerReconnected;
                m_Client.Net2ServerDisconnected += Net2ServerDisconnected;

                IOperators ops = m_Client.GetListOfOperators();

                if (ops == null)
                {
                    return null;
                }

                dict = new Dictionary<int, string>();
                m_Operators = ops.UsersDictionary();
                foreach (KeyValuePair<int, string> entry in m_Operators)
                {
                    // only interested in user accounts, not sys-admin or programmer
                    if (entry.Key == -2 || entry.Key >= 0)
                    {
                        dict.Add(entry.Key, entry.Value);
                    }
                }
            }
            return dict;
        }

        /// <summary>
        /// Stores the credentials before logging on so that Net2ServerReconnected can replay them
        /// later. Connect must have created the client first. The connected flag is set and
        /// ReconnectEvent is raised only after the lock is released.
        /// </summary>
        public void Authenticate(int userId, string password)
        {
            m_UserId = userId;
            m_Password = password;

            lock (m_Padlock)
            {
                int? auth = m_Client.AuthenticateUser(userId, password);
                if (auth == null)
                {
                    throw new Net2XSException(string.Format("Failed to logon to Net2 server with user id {0}: {1}", userId, GetLastErrorMessage()));
                }
                m_CurrentOperatorLevel = m_Client.GetOperatorLevel(userId);
                // An id missing from the operator list still logs on, but its name is reported as
                // "unknown".
                m_UserName = (m_Operators.ContainsKey(userId)) ? m_Operators[userId] : "unknown";
                logger.Debug("Authentication succeeded");
            }

            m_Connected = true;
            m_Authenticated = true;
            OnReconnectEvent();
        }

        private int GetServerNet2Version()
        {
            // Ordering by InstallDate descending puts the most recent install in the first row,
            // and only that row is read.
            DataSet set = QueryDb("select ApplicationVersion from Version order by InstallDate desc");

            if (set == null || set.Tables.Count <= 0 || !set.Tables[0].Columns.Contains("ApplicationVersion"))
            {
                throw new Net2XSException("Failed to determine Net2 version");
            }

            DataRow row = set.Tables[0].Rows[0];
            DataColumn column = set.Tables[0].Columns[0];
            string versionStr = row[column].ToString();

            string[] versions = versionStr.Split(new char[] { '.' });
            if (versions.Length < 2)
            {
                throw new Net2XSException("Unexpected version information found! Found: " + versionStr);
            }

            try
            {
                // For example, "4.18.1234" splits into 4 and 18, giving 4 * 100 + 18 = 418; any
                // extra parts are ignored.
                return (int.Parse(versions[0]) * 100) + int.Parse(versions[1]);
            }
            catch
            {
                throw new Net2XSException("Failed to determine integer value of Net2 version");
            }
        }

        /// <summary>
        /// Throws unless authenticated. It also rejects a server older than MIN_VERSION, and an SDK
        /// assembly whose encoded version is higher than the server's; for example, SDK 5.1 (501)
        /// against server 4.18 (418) fails.
        /// </summary>
        public void Init()
        {
            CheckClient();

            net2Version = GetServerNet2Version();

            if (net2Version < MIN_VERSION)
            {
                throw new Net2XSException(string.Format("Only Net2 version {0} or higher is supported! Found: {1}", BinVersionToStr(MIN_VERSION), GetServerVersionStr()));
            }

            Assembly ass = Assembly.GetAssembly(m_Client.GetType());
            if (ass != null)
            {
                m_ClientVersion = VersionToBinVersion(ass.GetName().Version);

                if (m_ClientVersion > net2Version)
                {
                    throw new Net2XSException(string.Format("Your Net2 client SDK is of a higher version ({0}) than the Net2 server ({1}). This is known to cause issues.", GetClientVersionStr(), GetServerVersionStr()));
                }
            }
        }

        public int GetServerVersionInt()
        {
            return net2Version;
        }

        public int GetClientVersionInt()
        {
            return m_ClientVersion;
        }

        /// <summary>
        /// 418 gives major 4 and minor 18, so "4.18". The minor part is not zero-padded, so 405
        /// renders as "4.5".
        /// </summary>
        public static string BinVersionToStr(int binVersion)
        {
            int major = binVersion / 100;
            int minor = binVersion - (major * 100);

            return string.Format("{0}.{1}", major, minor);
        }

        public string GetServerVersionStr()
        {
            return BinVersionToStr(net2Version);
        }

        public string GetClientVersionStr()
        {
            return BinVersionToStr(m_ClientVersion);
        }

        /// <summary>
        /// Build and revision are dropped, so 4.18.x.y always encodes to 418.
        /// </summary>
        public static int VersionToBinVersion(Version version)
        {
            return version.Major * 100 + version.Minor;
        }

        /// <summary>
        /// Returns whatever DataSet the client produces; callers such as GetServerNet2Version check
        /// it for null themselves.
        /// </summary>
        public DataSet QueryDb(string query)
        {
            CheckClient();

            lock (m_Padlock)
            {
                return m_Client.QueryDb(query);
            }
        }

        public string LastErrorMessage { get { return GetLastErrorMessage(); } }
        /// <summary>
        /// Skips CheckClient, so the client's last error can be read right after a failed logon.
        /// </summary>
        public string GetLastErrorMessage()
        {
            lock (m_Padlock)
            {
                return m_Client.LastErrorMessage;
            }
        }

        /// <summary>
        /// Clears both flags before taking the lock, so guarded calls start failing at once. When
        /// there is no client it only clears the flags.
        /// </summary>
        public void Dispose()
        {
            m_Connected = false;
            m_Authenticated = false;

            lock (m_Padlock)
            {
                if (m_Client != null)
                {
                    m_Client.Dispose();
                    m_Client = null;
                }
            }
        }

        /// <summary>
        /// Subscribed to the client in Connect, and runs whenever the client reports that the
        /// connection was lost.
        /// </summary>
        public void Net2ServerDisconnected(object sender, Net2OemDisconnectedEventArgs e)
        {
            logger.Warn("Lost connection with Net2 server");
            // Marks the session dead so every guarded call throws until the server reconnects
            // keeping the session, or re-authentication succeeds.
            m_Connected = false;
            OnDisconnectEvent();
        }

        public void Net2ServerReconnected(object sender, Net2OemReconnectedEventArgs e)
        {
            // When the server keeps the session no logon is replayed: an authenticated session is
            // live again as it was, and ReconnectEvent is raised here.
            if (e.ReAuthenticationRequired)
            {
                logger.Warn("Reconnected to Net2 server");

                try
                {
                    // On success Authenticate itself sets the connected flag and raises
                    // ReconnectEvent, so neither is done here.
                    Authenticate(m_UserId, m_Password);
                }
                catch (Exception ex)
                {
                    // The session stays unauthenticated, so guarded calls keep throwing, also
                    // after a later reconnect that keeps this session.
                    m_Authenticated = false;
                    logger.Error("Failed to log on again after reconnecting to the Net2 server", ex);
                }
            }
            else if (m_Authenticated)
            {
                // The connection is restored without a new logon, because the server kept the
                // authenticated session.
                m_Connected = true;
                OnReconnectEvent();
            }
        }

        /// <summary>
        /// Subscribing under the lock keeps it serialized with client calls; the public events can
        /// still be subscribed to directly without the lock.
        /// </summary>
        public void AddReconnectHandler(ReconnectHandler newHandler)
        {
            lock (m_Padlock)
            {
                ReconnectEvent += newHandler;
            }
        }

        public void AddDisconnectHandler(DisconnectHandler newHandler)
        {
            lock (m_Padlock)
            {
                DisconnectEvent += newHandler;
            }
        }
        // max params for OemClient.UpdateUserRecord()
        public bool ModifyUser(int userId, int accessLevelId, int departmentId, bool antiPassbackInd, bool alarmUserInd,
            string firstName, string middleName, string surname, string telephoneNo, string telephoneExtension, string pinCode, 
            DateTime activationDate, bool active, string faxNo, DateTime expiryDate)
        {
            CheckClient();

            lock (m_Padlock)
            {
                // Two client parameters that this method does not take are passed as null.
                return m_Client.UpdateUserRecord(userId, accessLevelId, departmentId, antiPassbackInd, alarmUserInd,
                    firstName, middleName, surname, telephoneNo, telephoneExtension, pinCode, null, activationDate, active, faxNo, expiryDate, null);
            }
        }

        public IUserView GetUserRecord(int userId, bool includeImages)
        {
            CheckClient();

            // Builds a filter such as "userID=42" for ViewUserRecords.
            string query = String.Format("userID={0}", userId);
            Dictionary<int, IUserView> userList;

            lock (m_Padlock)
            {
                userList = m_Client.ViewUserRecords(query, includeImages).UsersList();
            }

            // Returns null unless exactly one record comes back and it is keyed by the requested
            // id.
            if (userList.Count != 1 || !userList.ContainsKey(userId))
            {
                return null;
            }

            return userList[userId];
        }

        
        public void OpenDoor(int address)
        {
            CheckClient();

            DataSet doorSet = null;

            lock (m_Padlock)
            {
                doorSet = m_Client.ViewDoors(address).DoorsDataSource;
                if (doorSet == null || doorSet.Tables.Count <= 0 || doorSet.Tables[0].Rows.Count <= 0)
                {
                    throw new Net2XSException("Failed to find door properties");
                }
            }

            // The door's configured DoorOpenTime is read from the first row of the door data and
            // passed as the open time to ControlDoorEx.
            int doorOpenTime = DataSetReader.GetIntField(doorSet.Tables[0].Rows[0], "DoorOpenTime", 7);

            // This is a second, separate lock, so another client call may run between reading the
            // door and controlling it.
            lock (m_Padlock)
            {
                if (!m_Client.ControlDoorEx(address, 0x00, 0x01, (uint)doorOpenTime, 0x00))
                {
                    throw new Net2XSException("Failed to control door: " + address);
                }
            }
        }
       

        public bool AddEventRecord(
            Net2EventTypes eventType,
            Net2EventSubTypes eventSubtype,
            int address,
            short subAddress,
            string userId,
            int cardNo,
            string eventDetail,
            int linkedEventId,
            int ioBoardId,
            int inputId,
            int outputId
        )
        {
            CheckClient();

            lock (m_Padlock)
            {
                // Forwards every argument unchanged and returns the client's result.
                return m_Client.AddEventRecord(eventType, eventSubtype,
                    address, subAddress, userId, cardNo,
                    eventDetail, linkedEventId,
                    ioBoardId, inputId, outputId);
            }
        }
    }

    /// <summary>
    /// The exception type for this wrapper's own failures: no connection, failed logon, version
    /// mismatch and door errors.
    /// </summary>
    public class Net2XSException : Exception
    {
        public Net2XSException(string msg)
            : base(msg)
        {
        }
    }
}
