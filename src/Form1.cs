/*
 * Main window that hands a new SMS client to an ExcelClient, shows that client's log lines in the
 * list box and keeps the Connect and Disconnect buttons in step with the connection.
 */
using System;
using System.Windows.Forms;
using SMSClient;

namespace ExcelClient
{
    public partial class Form1 : Form
    {
        private ozSMSClient mySMSClient;
        internal ExcelClient excelClient;

        public Form1()
        {
            InitializeComponent();
            mySMSClient = new ozSMSClient();
            excelClient = new ExcelClient(mySMSClient, this);
            excelClient.LogEvent = AddLogEntry;
            excelClient.DisconnectedEvent += excelClient_DisconnectedEvent;
        }

        // The SMS client logs from its own thread, so the entry is added on the window's thread.
        private void AddLogEntry(string logEntry)
        {
            BeginInvoke(new Action(() => listBoxLog.Items.Add(logEntry)));
        }

        /// <summary>
        /// Keeps exactly one of the two connection buttons enabled; the designer starts with
        /// Connect enabled.
        /// </summary>
        private void SetConnected(bool connected)
        {
            buttonConnect.Enabled = !connected;
            buttonDisconnect.Enabled = connected;
        }

        /// <summary>
        /// The Disconnect click changes no buttons itself; they are reset only here, posted to the
        /// window thread like log entries.
        /// </summary>
        void excelClient_DisconnectedEvent(object sender, EventArgs e)
        {
            BeginInvoke(new Action(() => SetConnected(false)));
        }

        private void buttonConnect_Click(object sender, EventArgs e)
        {
            excelClient.Connect();
            // Buttons follow Connected as read right after Connect returns, so a failed attempt
            // leaves Connect enabled.
            SetConnected(mySMSClient.Connected);
        }

        private void buttonDisconnect_Click(object sender, EventArgs e)
        {
            excelClient.Disconnect();
        }

        private void buttonSend_Click(object sender, EventArgs e)
        {
            if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
            {
                excelClient.SendMessages(openFileDialog1.FileName);
            }
        }
    }
}
