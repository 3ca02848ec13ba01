/*
 * Result dialog whose label states how a sending run ended: messages sent, connection lost or an
 * error; each setter overwrites the label, and OK closes it with DialogResult.OK.
 */
using System;
using System.Windows.Forms;

namespace ExcelClient
{
    public partial class ResultForm : Form
    {
        public ResultForm()
        {
            InitializeComponent();
        }

        public void SetMsgCount(int msgCount)
        {
            labelResult.Text = String.Format("{0} message(s) sent.", msgCount);
        }

        public void SetConnectionLost()
        {
            labelResult.Text = "The connection to the SMS gateway was lost. Sending stopped.";
        }

        public void SetNegativResult()
        {
            labelResult.Text = "An error occurred while sending the messages.\r\nPlease see the event log.";
        }
    }
}
