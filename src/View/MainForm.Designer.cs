namespace Net2ParkingClient.View
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblServer = new System.Windows.Forms.Label();
            this.txtServer = new System.Windows.Forms.TextBox();
            this.btnConnect = new System.Windows.Forms.Button();
            this.lblOperator = new System.Windows.Forms.Label();
            this.cboOperator = new System.Windows.Forms.ComboBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.btnLogOn = new System.Windows.Forms.Button();
            this.lvCounters = new System.Windows.Forms.ListView();
            this.colName = new System.Windows.Forms.ColumnHeader();
            this.colDepartment = new System.Windows.Forms.ColumnHeader();
            this.colCurrent = new System.Windows.Forms.ColumnHeader();
            this.colMax = new System.Windows.Forms.ColumnHeader();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.nudCount = new System.Windows.Forms.NumericUpDown();
            this.btnSet = new System.Windows.Forms.Button();
            this.lblDoors = new System.Windows.Forms.Label();
            this.lstDoors = new System.Windows.Forms.ListBox();
            this.btnEntry = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.lblChoose = new System.Windows.Forms.Label();
            this.clbCounters = new System.Windows.Forms.CheckedListBox();
            this.btnChoose = new System.Windows.Forms.Button();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
            ((System.ComponentModel.ISupportInitialize)(this.nudCount)).BeginInit();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblServer
            // 
            this.lblServer.AutoSize = true;
            this.lblServer.Location = new System.Drawing.Point(12, 15);
            this.lblServer.Name = "lblServer";
            this.lblServer.Text = "Server:";
            // 
            // txtServer
            // 
            this.txtServer.Location = new System.Drawing.Point(75, 12);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new System.Drawing.Size(180, 20);
            this.txtServer.Text = "localhost";
            // 
            // btnConnect
            // 
            this.btnConnect.Location = new System.Drawing.Point(265, 10);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(90, 24);
            this.btnConnect.Text = "Connect";
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // lblOperator
            // 
            this.lblOperator.AutoSize = true;
            this.lblOperator.Location = new System.Drawing.Point(12, 45);
            this.lblOperator.Name = "lblOperator";
            this.lblOperator.Text = "Operator:";
            // 
            // cboOperator
            // 
            this.cboOperator.DisplayMember = "Value";
            this.cboOperator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboOperator.Location = new System.Drawing.Point(75, 42);
            this.cboOperator.Name = "cboOperator";
            this.cboOperator.Size = new System.Drawing.Size(180, 21);
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(265, 45);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Text = "Password:";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(335, 42);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(150, 20);
            // 
            // btnLogOn
            // 
            this.btnLogOn.Location = new System.Drawing.Point(495, 40);
            this.btnLogOn.Name = "btnLogOn";
            this.btnLogOn.Size = new System.Drawing.Size(90, 24);
            this.btnLogOn.Text = "Log on";
            this.btnLogOn.Click += new System.EventHandler(this.btnLogOn_Click);
            // 
            // lvCounters
            // 
            this.lvCounters.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colName,
            this.colDepartment,
            this.colCurrent,
            this.colMax});
            this.lvCounters.FullRowSelect = true;
            this.lvCounters.HideSelection = false;
            this.lvCounters.Location = new System.Drawing.Point(12, 75);
            this.lvCounters.MultiSelect = false;
            this.lvCounters.Name = "lvCounters";
            this.lvCounters.Size = new System.Drawing.Size(420, 200);
            this.lvCounters.View = System.Windows.Forms.View.Details;
            this.lvCounters.SelectedIndexChanged += new System.EventHandler(this.lvCounters_SelectedIndexChanged);
            // 
            // colName
            // 
            this.colName.Text = "Name";
            this.colName.Width = 130;
            // 
            // colDepartment
            // 
            this.colDepartment.Text = "Department";
            this.colDepartment.Width = 130;
            // 
            // colCurrent
            // 
            this.colCurrent.Text = "Current";
            this.colCurrent.Width = 70;
            // 
            // colMax
            // 
            this.colMax.Text = "Maximum";
            this.colMax.Width = 70;
            // 
            // btnRefresh
            // 
            this.btnRefresh.Location = new System.Drawing.Point(12, 283);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(90, 24);
            this.btnRefresh.Text = "Refresh";
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // nudCount
            // 
            this.nudCount.Location = new System.Drawing.Point(242, 285);
            this.nudCount.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.nudCount.Name = "nudCount";
            this.nudCount.Size = new System.Drawing.Size(90, 20);
            // 
            // btnSet
            // 
            this.btnSet.Location = new System.Drawing.Point(342, 283);
            this.btnSet.Name = "btnSet";
            this.btnSet.Size = new System.Drawing.Size(90, 24);
            this.btnSet.Text = "Set count";
            this.btnSet.Click += new System.EventHandler(this.btnSet_Click);
            // 
            // lblDoors
            // 
            this.lblDoors.AutoSize = true;
            this.lblDoors.Location = new System.Drawing.Point(445, 75);
            this.lblDoors.Name = "lblDoors";
            this.lblDoors.Text = "Doors of the counter:";
            // 
            // lstDoors
            // 
            this.lstDoors.DisplayMember = "DoorName";
            this.lstDoors.Location = new System.Drawing.Point(445, 95);
            this.lstDoors.Name = "lstDoors";
            this.lstDoors.Size = new System.Drawing.Size(240, 95);
            this.lstDoors.SelectedIndexChanged += new System.EventHandler(this.lstDoors_SelectedIndexChanged);
            // 
            // btnEntry
            // 
            this.btnEntry.Location = new System.Drawing.Point(445, 198);
            this.btnEntry.Name = "btnEntry";
            this.btnEntry.Size = new System.Drawing.Size(115, 24);
            this.btnEntry.Text = "Manual entry";
            this.btnEntry.Click += new System.EventHandler(this.btnEntry_Click);
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(570, 198);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(115, 24);
            this.btnExit.Text = "Manual exit";
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // lblChoose
            // 
            this.lblChoose.AutoSize = true;
            this.lblChoose.Location = new System.Drawing.Point(12, 320);
            this.lblChoose.Name = "lblChoose";
            this.lblChoose.Text = "Counters to show:";
            // 
            // clbCounters
            // 
            this.clbCounters.CheckOnClick = true;
            this.clbCounters.Location = new System.Drawing.Point(12, 340);
            this.clbCounters.Name = "clbCounters";
            this.clbCounters.Size = new System.Drawing.Size(320, 94);
            // 
            // btnChoose
            // 
            this.btnChoose.Location = new System.Drawing.Point(342, 340);
            this.btnChoose.Name = "btnChoose";
            this.btnChoose.Size = new System.Drawing.Size(90, 24);
            this.btnChoose.Text = "Show ticked";
            this.btnChoose.Click += new System.EventHandler(this.btnChoose_Click);
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblStatus});
            this.statusStrip.Name = "statusStrip";
            // 
            // lblStatus
            // 
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Text = "Not connected";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(700, 470);
            this.Controls.Add(this.lblServer);
            this.Controls.Add(this.txtServer);
            this.Controls.Add(this.btnConnect);
            this.Controls.Add(this.lblOperator);
            this.Controls.Add(this.cboOperator);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.btnLogOn);
            this.Controls.Add(this.lvCounters);
            this.Controls.Add(this.btnRefresh);
            this.Controls.Add(this.nudCount);
            this.Controls.Add(this.btnSet);
            this.Controls.Add(this.lblDoors);
            this.Controls.Add(this.lstDoors);
            this.Controls.Add(this.btnEntry);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.lblChoose);
            this.Controls.Add(this.clbCounters);
            this.Controls.Add(this.btnChoose);
            this.Controls.Add(this.statusStrip);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.Text = "Net2 Parking Client";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.nudCount)).EndInit();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblServer;
        private System.Windows.Forms.TextBox txtServer;
        private System.Windows.Forms.Button btnConnect;
        private System.Windows.Forms.Label lblOperator;
        private System.Windows.Forms.ComboBox cboOperator;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Button btnLogOn;
        private System.Windows.Forms.ListView lvCounters;
        private System.Windows.Forms.ColumnHeader colName;
        private System.Windows.Forms.ColumnHeader colDepartment;
        private System.Windows.Forms.ColumnHeader colCurrent;
        private System.Windows.Forms.ColumnHeader colMax;
        private System.Windows.Forms.Button btnRefresh;
        private System.Windows.Forms.NumericUpDown nudCount;
        private System.Windows.Forms.Button btnSet;
        private System.Windows.Forms.Label lblDoors;
        private System.Windows.Forms.ListBox lstDoors;
        private System.Windows.Forms.Button btnEntry;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.Label lblChoose;
        private System.Windows.Forms.CheckedListBox clbCounters;
        private System.Windows.Forms.Button btnChoose;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel lblStatus;
    }
}
