/*
 * Drives Net2Controller and Net2XS against the site on localhost. Each test gets its own database
 * path through the NET2_DB environment variable. LogOn swaps in a newly connected controller
 * logged on as operator 1. Site queries the database over a separate OemClient, either to check
 * what a job wrote or to change data underneath the controller. Net2XS is tested directly so that
 * the disconnect and reconnect event methods can be called by hand.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Net2ParkingClient.Controller;
using Net2ParkingClient.Model;
using Net2ParkingClient.Properties;
using Paxton.Net2.OemClientLibrary;
using Xunit;

namespace Net2ParkingClient.Tests
{
    /// <summary>
    /// The window's jobs through Net2Controller, each on a fresh copy of the sample site.
    /// </summary>
    public class JobTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a new file name and no two
        /// tests share a database.
        /// </summary>
        private readonly string m_Db = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        private Net2Controller m_Controller = new Net2Controller();

        public JobTests()
        {
            // This is set in the constructor so that it is in place before any Connect in the test
            // body.
            Environment.SetEnvironmentVariable("NET2_DB", m_Db);
        }

        public void Dispose()
        {
            m_Controller.Disconnect();
            File.Delete(m_Db);
        }

        private void LogOn()
        {
            // The old connection is closed before it is replaced. The counter test relies on a
            // controller built after a Settings change to see the new CounterIds.
            m_Controller.Disconnect();
            m_Controller = new Net2Controller();
            Assert.NotNull(m_Controller.Connect("localhost"));
            Assert.True(m_Controller.Authenticate(1, "admin"));
        }

        /// <summary>
        /// Runs sql on the site's database; the first value it returns, if any.
        /// </summary>
        private static object Site(string sql)
        {
            using (OemClient client = new OemClient("localhost", 8025))
            {
                DataSet set = client.QueryDb(sql);
                // Statements that return no table, such as inserts, give null. For queries that do
                // return a table, Rows[0] expects at least one row.
                return set.Tables.Count > 0 ? set.Tables[0].Rows[0][0] : null;
            }
        }

        private string[] CounterNames()
        {
            return m_Controller.GetCounterInfo().Select(c => c.FirstName).ToArray();
        }

        [Fact]
        public void LogOnChecksPasswordVersionAndRights()
        {
            int logons = 0;
            m_Controller.AddReconnectHandler(() => logons++);
            // An empty host gives null rather than an exception.
            Assert.Null(m_Controller.Connect(""));
            Dictionary<int, string> operators = m_Controller.Connect("localhost");
            Assert.Equal(new[] { 1, 2 }, operators.Keys.OrderBy(id => id));
            Assert.False(m_Controller.Authenticate(1, "wrong"));
            Assert.True(m_Controller.Authenticate(1, "admin"));
            // Across the two connects and two logon attempts above, the reconnect handler ran
            // exactly once.
            Assert.Equal(1, logons);
            Assert.True(m_Controller.CheckNet2Version());
            Assert.True(m_Controller.UserHasControlRights());

            m_Controller.Connect("localhost");
            Assert.True(m_Controller.Authenticate(2, "attendant"));
            Assert.False(m_Controller.UserHasControlRights());
            // A Version row inserted behind the controller's back turns the check false. The
            // version is therefore read from the site when CheckNet2Version runs, not at logon.
            Site("insert into Version values ('4.10.100', '2030-01-01 00:00:00')");
            Assert.False(m_Controller.CheckNet2Version());
        }

        [Fact]
        public void CountersAreFilteredByCounterIds()
        {
            LogOn();
            Assert.Equal(new[] { "Staff", "Visitors" }, CounterNames());
            CounterInfo visitors = m_Controller.GetCounterInfo(10);
            // Counter 10 is the Visitors department on access level 1, with 3 of 50 places taken.
            Assert.Equal(new object[] { "Visitors", 1, 3, 50 },
                new object[] { visitors.DepartmentName, visitors.AccessLevelId, visitors.Current, visitors.Max });

            // The entry that is not a number is skipped and only 11 (Staff) is kept.
            // GetAllCounterInfo still returns both counters, so the filter limits only
            // GetCounterInfo. The finally block restores the setting because Settings.Default is
            // shared by every test in the process.
            Settings.Default["CounterIds"] = "x, 11";
            try
            {
                LogOn();
                Assert.Equal(new[] { "Staff" }, CounterNames());
                Assert.Equal(2, m_Controller.GetAllCounterInfo().Count);
            }
            finally
            {
                Settings.Default["CounterIds"] = "";
            }
        }

        [Fact]
        public void SetCounterStoresCountAndEvent()
        {
            LogOn();
            m_Controller.SetCounter(11, 20);
            Assert.Equal(20, m_Controller.GetCounterInfo(11).Current);
            // The event text records the counter name, the new count and the operator's name.
            Assert.Equal("Counter 'Staff' set to 20 by 'Admin'", Site("select EventDetail from Events"));
            // An unknown counter id throws instead of being ignored.
            Assert.Throws<Net2ControllerException>(() => m_Controller.SetCounter(99, 1));
        }

        [Fact]
        public void CounterDoorsOpenForManualEntry()
        {
            LogOn();
            Dictionary<int, DeviceRecord> devices = m_Controller.GetDeviceRecords();
            List<TimeZoneDeviceRecord> doors = m_Controller.GetDeviceRecordsByAccessLevel(1, devices).DeviceRecords;
            Assert.Equal(new[] { "Car park gate", "Office door" }, doors.Select(d => d.DoorName));
            // the gate to the outside world is used both ways, the office door only out of the car park
            Assert.Equal(new[] { true, true, false, true }, new[] { doors[0].ToDirectionIsUsed, doors[0].FromDirectionIsUsed,
                doors[1].ToDirectionIsUsed, doors[1].FromDirectionIsUsed });
            Assert.True(devices[1002].ToDirectionIsUsed);

            m_Controller.OpenDoor(1001, true, "Visitors");
            // The site returns this column as a long. Assert.Equal on objects compares with
            // Equals, so an int 5 would not match.
            Assert.Equal(5L, Site("select OpenTime from DoorOpenings where Address = 1001"));
            Assert.Equal("Manual entry 'Visitors' by 'Admin'", Site("select EventDetail from Events where SubAddress = 1"));
            // Opening an unknown door address throws Net2ControllerException.
            Assert.Throws<Net2ControllerException>(() => m_Controller.OpenDoor(4242, false, "Visitors"));
        }

        [Fact]
        public void ChosenCountersStayWhereNoNameMatches()
        {
            LogOn();
            // Names with no matching counter are skipped, so only Visitors is chosen.
            m_Controller.SetUserNames(new[] { "Nobody", "Visitors" });
            Assert.Equal(new[] { "Visitors" }, CounterNames());
            // When no name matches, the earlier choice is kept instead of being cleared.
            m_Controller.SetUserNames(new[] { "Nobody" });
            Assert.Equal(new[] { "Visitors" }, CounterNames());
        }

        [Fact]
        public void LossAndReconnectReachTheHandlers()
        {
            Net2XS net2 = new Net2XS();
            int lost = 0, back = 0;
            net2.AddDisconnectHandler(() => lost++);
            net2.AddReconnectHandler(() => back++);
            net2.Connect("localhost");
            net2.Authenticate(1, "admin");

            net2.Net2ServerDisconnected(null, new Net2OemDisconnectedEventArgs());
            Assert.Equal(1, lost);
            // While disconnected, queries throw rather than wait.
            Assert.Throws<Net2XSException>(() => net2.QueryDb("select 1"));
            net2.Net2ServerReconnected(null, new Net2OemReconnectedEventArgs(true));
            // The count is two: one from the logon above and one from this reconnect.
            Assert.Equal(2, back);
            Assert.True(net2.IsConnected);

            // a reconnect that keeps the session needs no logon to be live again
            net2.Net2ServerDisconnected(null, new Net2OemDisconnectedEventArgs());
            net2.Net2ServerReconnected(null, new Net2OemReconnectedEventArgs(false));
            Assert.Equal(3, back);
            Assert.NotNull(net2.QueryDb("select 1"));

            // once a logon replay fails, a kept session is not a logged-on one
            Assert.Throws<Net2XSException>(() => net2.Authenticate(1, "wrong"));
            net2.Net2ServerDisconnected(null, new Net2OemDisconnectedEventArgs());
            net2.Net2ServerReconnected(null, new Net2OemReconnectedEventArgs(true));
            net2.Net2ServerReconnected(null, new Net2OemReconnectedEventArgs(false));
            Assert.False(net2.IsConnected);
            net2.Dispose();
        }
    }
}
