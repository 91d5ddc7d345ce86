/*
 * Drives the operator's window through one Net2Controller. Connect fills the operator list; log on
 * checks the password and the Net2 version, then loads the device records once and the counters.
 * Choosing a counter lists the doors of its access level, built from those cached records. Counter
 * changes, refreshes and door openings go through Run, which turns a Net2ControllerException into
 * a message box and then recomputes the buttons. UpdateButtons reads the flags that log on and the
 * disconnect and reconnect handlers change.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Net2ParkingClient.Controller;
using Net2ParkingClient.Model;

namespace Net2ParkingClient.View
{
    /// <summary>
    /// The operator's window: connects and logs on to a Net2 server, lists the counters, sets a
    /// count and opens a counter's doors for a manual entry or exit.
    /// </summary>
    public partial class MainForm : Form
    {
        private Net2Controller m_Controller = new Net2Controller();
        /// <summary>
        /// Loaded only at a successful log on and reused for every counter's door list; null before
        /// that.
        /// </summary>
        private Dictionary<int, DeviceRecord> m_Devices;
        private bool m_LoggedOn;
        /// <summary>
        /// Set when the link drops and cleared by a reconnect or a new log on. While it is set,
        /// Refresh, Show ticked, Set, Entry and Exit are all disabled.
        /// </summary>
        private bool m_LinkLost;
        /// <summary>
        /// Read once at log on. Without it counters can still be viewed and refreshed, but Set,
        /// Entry and Exit stay disabled.
        /// </summary>
        private bool m_HasControlRights;
        private string m_OperatorName;

        public MainForm()
        {
            InitializeComponent();
            // Net2XS raises these off the UI thread.
            m_Controller.AddDisconnectHandler(() => BeginInvoke((MethodInvoker)OnDisconnected));
            m_Controller.AddReconnectHandler(() => BeginInvoke((MethodInvoker)OnReconnected));
            UpdateButtons();
        }

        /// <summary>
        /// The designer turns off MultiSelect, so only index 0 can be selected; gives null when no
        /// row is selected.
        /// </summary>
        private CounterInfo SelectedCounter
        {
            get { return lvCounters.SelectedItems.Count > 0 ? (CounterInfo)lvCounters.SelectedItems[0].Tag : null; }
        }

        private void UpdateButtons()
        {
            bool canChange = m_LoggedOn && !m_LinkLost && m_HasControlRights;
            CounterInfo counter = SelectedCounter;
            // Doors are listed only while a counter is selected, and changing that selection
            // clears lstDoors first. So when doorChosen holds, counter below is not null.
            bool doorChosen = lstDoors.SelectedItem != null;
            btnLogOn.Enabled = cboOperator.Items.Count > 0;
            btnRefresh.Enabled = btnChoose.Enabled = m_LoggedOn && !m_LinkLost;
            btnSet.Enabled = canChange && counter != null && counter.Allowance.AllowCounterChange;
            btnEntry.Enabled = canChange && doorChosen && counter.Allowance.AllowEnter;
            btnExit.Enabled = canChange && doorChosen && counter.Allowance.AllowExit;
        }

        /// <summary>
        /// Runs a job and shows the message of the Net2ControllerException it throws.
        /// </summary>
        private void Run(Action job)
        {
            try
            {
                job();
            }
            catch (Net2ControllerException e)
            {
                MessageBox.Show(e.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            UpdateButtons();
        }

        /// <summary>
        /// Reconnecting drops the log on state and empties every list, so nothing from the earlier
        /// server stays shown.
        /// </summary>
        private void btnConnect_Click(object sender, EventArgs e)
        {
            m_LoggedOn = false;
            cboOperator.Items.Clear();
            lvCounters.Items.Clear();
            clbCounters.Items.Clear();
            lstDoors.Items.Clear();
            Dictionary<int, string> operators;
            try
            {
                // Any exception from Connect is turned into a null result, so both cases give the
                // same can't-be-reached message.
                operators = m_Controller.Connect(txtServer.Text);
            }
            catch (Exception)
            {
                operators = null;
            }
            if (operators == null)
            {
                lblStatus.Text = "Not connected";
                MessageBox.Show("The Net2 server " + txtServer.Text + " can't be reached.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                foreach (KeyValuePair<int, string> entry in operators)
                {
                    // The whole pair goes in: the combo box shows its Value through DisplayMember,
                    // and log on reads its Key as the operator id.
                    cboOperator.Items.Add(entry);
                }
                cboOperator.SelectedIndex = 0;
                lblStatus.Text = "Connected to " + txtServer.Text + ": log on";
            }
            UpdateButtons();
        }

        private void btnLogOn_Click(object sender, EventArgs e)
        {
            KeyValuePair<int, string> op = (KeyValuePair<int, string>)cboOperator.SelectedItem;
            if (!m_Controller.Authenticate(op.Key, txtPassword.Text))
            {
                MessageBox.Show("Log on failed: wrong operator or password.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Checked only after authentication. On an older server the program disconnects and
            // clears the operators, so the user must connect again.
            if (!m_Controller.CheckNet2Version())
            {
                MessageBox.Show("This program needs Net2 version " + m_Controller.MinNet2Version + " or later.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                m_Controller.Disconnect();
                cboOperator.Items.Clear();
                lblStatus.Text = "Not connected";
                UpdateButtons();
                return;
            }
            m_LoggedOn = true;
            m_LinkLost = false;
            m_OperatorName = op.Value;
            m_HasControlRights = m_Controller.UserHasControlRights();
            lblStatus.Text = "Logged on as " + m_OperatorName;
            txtPassword.Clear();
            // Device records are fetched before LoadCounters so that selecting a counter can list
            // its doors. If the controller throws here, the message is shown but m_LoggedOn stays
            // true.
            Run(() =>
            {
                m_Devices = m_Controller.GetDeviceRecords();
                LoadCounters();
            });
        }

        /// <summary>
        /// Lists the shown counters and ticks them in the list of all counters.
        /// </summary>
        private void LoadCounters()
        {
            lvCounters.Items.Clear();
            lstDoors.Items.Clear();
            // Ticks are matched by FirstName, so a counter is ticked whenever any shown counter
            // has the same first name.
            List<string> shown = new List<string>();
            foreach (CounterInfo counter in m_Controller.GetCounterInfo())
            {
                lvCounters.Items.Add(new ListViewItem(new string[] { counter.FirstName, counter.DepartmentName,
                    counter.Current.ToString(), counter.Max.ToString() }) { Tag = counter });
                shown.Add(counter.FirstName);
            }
            clbCounters.Items.Clear();
            foreach (CounterInfo counter in m_Controller.GetAllCounterInfo())
            {
                // Items.Add returns the new index, and SetItemChecked uses it to tick the entry
                // just added.
                clbCounters.SetItemChecked(clbCounters.Items.Add(counter.FirstName), shown.Contains(counter.FirstName));
            }
        }

        private void lvCounters_SelectedIndexChanged(object sender, EventArgs e)
        {
            lstDoors.Items.Clear();
            CounterInfo counter = SelectedCounter;
            if (counter != null)
            {
                // Math.Max keeps a negative current count out of the spinner, whose minimum is the
                // default 0.
                nudCount.Value = Math.Max(0, counter.Current);
                foreach (TimeZoneDeviceRecord door in m_Controller.GetDeviceRecordsByAccessLevel(counter.AccessLevelId, m_Devices).DeviceRecords)
                {
                    lstDoors.Items.Add(door);
                }
            }
            UpdateButtons();
        }

        private void lstDoors_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            Run(LoadCounters);
        }

        private void btnSet_Click(object sender, EventArgs e)
        {
            // The row is updated in place. Its Tag gets the new CounterInfo, so later button
            // checks use the new allowances, and sub-items 2 and 3 are the Current and Maximum
            // columns.
            ListViewItem item = lvCounters.SelectedItems[0];
            int userId = ((CounterInfo)item.Tag).UserId;
            Run(() =>
            {
                // The spinner's maximum is 100000, so the cast to int cannot overflow.
                m_Controller.SetCounter(userId, (int)nudCount.Value);
                CounterInfo counter = m_Controller.GetCounterInfo(userId);
                item.Tag = counter;
                item.SubItems[2].Text = counter.Current.ToString();
                item.SubItems[3].Text = counter.Max.ToString();
            });
        }

        private void OpenDoor(bool isEntry)
        {
            // The listed items are TimeZoneDeviceRecords; only the base DeviceRecord's address and
            // name are needed here.
            DeviceRecord door = (DeviceRecord)lstDoors.SelectedItem;
            string counterName = SelectedCounter.FirstName;
            Run(() =>
            {
                m_Controller.OpenDoor(door.Address, isEntry, counterName);
                // For example, a door named Gate and a counter Visitors give "Gate opened for a
                // manual entry of 'Visitors'".
                lblStatus.Text = string.Format("{0} opened for a manual {1} of '{2}'", door.DoorName, isEntry ? "entry" : "exit", counterName);
            });
        }

        private void btnEntry_Click(object sender, EventArgs e)
        {
            OpenDoor(true);
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            OpenDoor(false);
        }

        private void btnChoose_Click(object sender, EventArgs e)
        {
            List<string> names = new List<string>();
            foreach (object name in clbCounters.CheckedItems)
            {
                // The checked items are the FirstName strings that LoadCounters added.
                names.Add((string)name);
            }
            Run(() =>
            {
                // The ticked names become the counters the controller returns, and reloading then
                // rebuilds both lists and the ticks from them.
                m_Controller.SetUserNames(names.ToArray());
                LoadCounters();
            });
        }

        private void OnDisconnected()
        {
            // Only the flag and the status change; the lists stay as they are until a reconnect
            // reloads them.
            m_LinkLost = true;
            lblStatus.Text = "Connection lost";
            UpdateButtons();
        }

        private void OnReconnected()
        {
            // A reconnect does nothing unless the user is logged on and the loss was seen.
            // Reloading clears the door list as well.
            if (m_LoggedOn && m_LinkLost)
            {
                m_LinkLost = false;
                lblStatus.Text = "Logged on as " + m_OperatorName;
                Run(LoadCounters);
            }
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Disconnects on every close, whether or not a connection was made.
            m_Controller.Disconnect();
        }
    } //End class MainForm
} //End namespace Net2ParkingClient.View
