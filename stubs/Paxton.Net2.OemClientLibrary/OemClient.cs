// Stand-in for the Net2 server's client library. No server is reached: each call runs on the
// site's SQLite database, the file that the NET2_DB environment variable names, else net2.db in
// the working directory, created from the sample site in stubs/net2.sql where it does not exist.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using Mono.Data.Sqlite;
using Paxton.Net2.OemClientLibrary.EventViewEnums;

namespace Paxton.Net2.OemClientLibrary
{
    public class Net2OemDisconnectedEventArgs : EventArgs
    {
    }

    public class Net2OemReconnectedEventArgs : EventArgs
    {
        public Net2OemReconnectedEventArgs(bool reAuthenticationRequired)
        {
            ReAuthenticationRequired = reAuthenticationRequired;
        }

        public bool ReAuthenticationRequired { get; private set; }
    }

    public class OemClient : IDisposable
    {
        private readonly string m_Host;
        private readonly SqliteConnection m_Connection;

#pragma warning disable 0067 // the database is local, so the link is never lost and these are never raised
        public event EventHandler<Net2OemDisconnectedEventArgs> Net2ServerDisconnected;
        public event EventHandler<Net2OemReconnectedEventArgs> Net2ServerReconnected;
#pragma warning restore 0067

        public string LastErrorMessage { get; private set; }

        public OemClient(string host, int port)
        {
            m_Host = host;
            string path = Environment.GetEnvironmentVariable("NET2_DB");
            if (string.IsNullOrEmpty(path))
            {
                path = "net2.db";
            }
            bool isNew = !File.Exists(path);
            m_Connection = new SqliteConnection("Data Source=" + path);
            m_Connection.Open();
            if (isNew)
            {
                using (StreamReader reader = new StreamReader(typeof(OemClient).Assembly.GetManifestResourceStream("net2.sql")))
                {
                    Execute(reader.ReadToEnd());
                }
            }
        }

        public void Dispose()
        {
            m_Connection.Dispose();
        }

        /// <summary>
        /// Runs sql with its parameters given as name, value pairs; returns the rows it changed.
        /// </summary>
        private int Execute(string sql, params object[] parameters)
        {
            using (SqliteCommand command = Command(sql, parameters))
            {
                return command.ExecuteNonQuery();
            }
        }

        private DataSet Query(string sql, params object[] parameters)
        {
            DataSet set = new DataSet();
            using (SqliteCommand command = Command(sql, parameters))
            using (SqliteDataAdapter adapter = new SqliteDataAdapter(command))
            {
                adapter.Fill(set);
            }
            return set;
        }

        private SqliteCommand Command(string sql, object[] parameters)
        {
            SqliteCommand command = new SqliteCommand(sql, m_Connection);
            for (int i = 0; i < parameters.Length; i += 2)
            {
                command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
            }
            return command;
        }

        /// <summary>
        /// Null, with LastErrorMessage set, when the host name does not resolve.
        /// </summary>
        public IOperators GetListOfOperators()
        {
            try
            {
                if (string.IsNullOrEmpty(m_Host))
                {
                    throw new ArgumentException("no host name given");
                }
                Dns.GetHostAddresses(m_Host);
            }
            catch (Exception e)
            {
                LastErrorMessage = string.Format("Cannot reach Net2 server '{0}': {1}", m_Host, e.Message);
                return null;
            }

            Dictionary<int, string> operators = new Dictionary<int, string>();
            foreach (DataRow row in Query("select OperatorID, OperatorName from Operators").Tables[0].Rows)
            {
                operators.Add(Convert.ToInt32(row[0]), (string)row[1]);
            }
            return new Operators(operators);
        }

        public int? AuthenticateUser(int operatorId, string password)
        {
            if (Query("select OperatorID from Operators where OperatorID = @id and Password = @password",
                "@id", operatorId, "@password", password).Tables[0].Rows.Count == 0)
            {
                LastErrorMessage = "Unknown operator or wrong password";
                return null;
            }
            return operatorId;
        }

        public int GetOperatorLevel(int operatorId)
        {
            return Convert.ToInt32(Query("select OperatorLevel from Operators where OperatorID = @id", "@id", operatorId).Tables[0].Rows[0][0]);
        }

        /// <summary>
        /// Null, with LastErrorMessage set, when the SQL fails.
        /// </summary>
        public DataSet QueryDb(string sql)
        {
            try
            {
                return Query(sql);
            }
            catch (SqliteException e)
            {
                LastErrorMessage = e.Message;
                return null;
            }
        }

        /// <summary>
        /// The users of UsersEx that the where clause selects, by id. The site keeps no images.
        /// </summary>
        public UserRecords ViewUserRecords(string where, bool includeImages)
        {
            Dictionary<int, IUserView> users = new Dictionary<int, IUserView>();
            foreach (DataRow row in Query("select * from UsersEx where " + where).Tables[0].Rows)
            {
                users.Add(Convert.ToInt32(row["UserID"]), new UserView(row));
            }
            return new UserRecords(users);
        }

        /// <summary>
        /// Writes the user's row; false when there is no such user. The site keeps no pictures
        /// or custom fields, so those two arguments are not written.
        /// </summary>
        public bool UpdateUserRecord(int userId, int accessLevelId, int departmentId, bool antiPassbackUser, bool alarmUser,
            string firstName, string middleName, string surname, string telephone, string extension, string pin,
            string picture, DateTime activationDate, bool active, string fax, DateTime expiryDate, string[] customFields)
        {
            int changed = Execute("update Users set AccessLevelID = @accessLevel, DepartmentID = @department, "
                + "AntiPassbackUser = @antiPassback, AlarmUser = @alarm, FirstName = @firstName, MiddleName = @middleName, "
                + "Surname = @surname, Telephone = @telephone, Extension = @extension, PIN = @pin, ActivationDate = @activation, "
                + "Active = @active, Fax = @fax, ExpiryDate = @expiry where UserID = @id",
                "@accessLevel", accessLevelId, "@department", departmentId, "@antiPassback", antiPassbackUser,
                "@alarm", alarmUser, "@firstName", firstName, "@middleName", middleName, "@surname", surname,
                "@telephone", telephone, "@extension", extension, "@pin", pin, "@activation", activationDate,
                "@active", active, "@fax", fax, "@expiry", expiryDate, "@id", userId);
            if (changed == 0)
            {
                LastErrorMessage = "No user with id " + userId;
            }
            return changed > 0;
        }

        /// <summary>
        /// The door at the address, with its DoorOpenTime; no row for an unknown address.
        /// </summary>
        public DoorRecords ViewDoors(int address)
        {
            return new DoorRecords(Query("select Address, DoorOpenTime from Doors where Address = @address", "@address", address));
        }

        /// <summary>
        /// Records the opening of the door; false for an unknown door.
        /// </summary>
        public bool ControlDoorEx(int address, int relay, int action, uint openTime, int options)
        {
            if (Execute("insert into DoorOpenings (Address, Relay, Action, OpenTime, Options) "
                + "select Address, @relay, @action, @openTime, @options from Doors where Address = @address",
                "@relay", relay, "@action", action, "@openTime", openTime, "@options", options, "@address", address) == 0)
            {
                LastErrorMessage = "No door at address " + address;
                return false;
            }
            return true;
        }

        public bool AddEventRecord(Net2EventTypes eventType, Net2EventSubTypes eventSubType, int address, short subAddress,
            string userId, int cardNo, string eventDetail, int linkedEventId, int ioBoardId, int inputId, int outputId)
        {
            Execute("insert into Events (EventType, EventSubType, Address, SubAddress, UserID, CardNo, EventDetail, "
                + "LinkedEventID, IOBoardID, InputID, OutputID) values (@type, @subType, @address, @subAddress, @userId, "
                + "@cardNo, @detail, @linked, @ioBoard, @input, @output)",
                "@type", eventType.ToString(), "@subType", eventSubType.ToString(), "@address", address,
                "@subAddress", subAddress, "@userId", userId, "@cardNo", cardNo, "@detail", eventDetail,
                "@linked", linkedEventId, "@ioBoard", ioBoardId, "@input", inputId, "@output", outputId);
            return true;
        }
    }
}
